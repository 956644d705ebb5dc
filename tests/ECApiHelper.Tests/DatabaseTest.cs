using System;
using System.IO;
using ComradeSoft.SqlClient;
using Xunit;

// Every test points the database setting at its own file, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ECApiHelper.Tests
{
    /// <summary>Each test gets a fresh database made from the schema file, in the output folder that holds EcApiAssembly/.</summary>
    public abstract class DatabaseTest
    {
        protected const long Branch = 1;

        protected DatabaseTest(bool withSchema = true)
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            string file = Path.Combine(Path.GetTempPath(), "ecapi-test-" + Guid.NewGuid().ToString("N") + ".db");
            Environment.SetEnvironmentVariable("ECAPI_DB", file);
            if (withSchema)
                Sql(File.ReadAllText("Schema.sql"));
        }

        protected static void Sql(string sql, object param = null)
        {
            new SQLHelper().ExecuteNonQuery(sql, param);
        }

        protected static string Text(string sql, object param = null)
        {
            return new SQLHelper().ExecuteScalar_String(sql, param);
        }

        /// <summary>Turns on sync for the branch, and sync and upload of the module for the platform.</summary>
        protected static void Enable(string module, string platform)
        {
            Sql("DELETE FROM GYAPISetting; INSERT INTO GYAPISetting (BranchId, IsSynch) VALUES (@Branch, 1)", new { Branch });
            Sql("INSERT INTO GYAPIBillSynch (BranchId, ModularId, SynchPlatform, IsSynch, IsUpload) VALUES (@Branch, @module, @platform, 1, 1)", new { Branch, module, platform });
        }
    }
}
