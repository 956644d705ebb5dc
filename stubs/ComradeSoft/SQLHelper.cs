// Stand-in for ComradeSoft.SqlClient's SQL Server helper, which cannot be had here, nor SQL Server:
// it runs the ERP's T-SQL on a SQLite file through Mono.Data.Sqlite. The file is named by the
// environment variable ECAPI_DB, else ECApi.db in the current folder. It is attached as dbo to an
// empty in-memory main database, so dbo.X and X name the same table.
using System;
using System.Data;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace ComradeSoft.SqlClient
{
    public class SQLHelper
    {
        static SQLHelper()
        {
            SqliteFunction.RegisterFunction(typeof(GetDate));
        }

        /// <summary>True when the table exists.</summary>
        public bool CheckTable(string table)
        {
            return ExecuteScalar_Int("SELECT COUNT(1) FROM dbo.sqlite_master WHERE type = 'table' AND name = @Name COLLATE NOCASE", new { Name = table }) > 0;
        }

        /// <summary>The first column of the first row, or null when there is no row.</summary>
        public object ExecuteScalar(string sql, object param)
        {
            using (var connection = Open())
            using (var command = CreateCommand(connection, sql, param))
                return command.ExecuteScalar();
        }

        public bool ExecuteScalar_Bool(string sql, object param)
        {
            object value = ExecuteScalar(sql, param);
            return value != null && value != DBNull.Value && Convert.ToBoolean(value);
        }

        public string ExecuteScalar_String(string sql, object param)
        {
            object value = ExecuteScalar(sql, param);
            return value == null || value == DBNull.Value ? null : Convert.ToString(value);
        }

        public int ExecuteScalar_Int(string sql, object param)
        {
            return Common.DataConverter.ToInt(ExecuteScalar(sql, param));
        }

        public int ExecuteNonQuery(string sql, object param)
        {
            using (var connection = Open())
            using (var command = CreateCommand(connection, sql, param))
                return command.ExecuteNonQuery();
        }

        /// <summary>The rows of a query.</summary>
        public DataTable ExecuteDataTable(string sql, object param)
        {
            using (var connection = Open())
            using (var command = CreateCommand(connection, sql, param))
            using (var reader = command.ExecuteReader())
            {
                var table = new DataTable();
                table.Load(reader);
                return table;
            }
        }

        private static SqliteConnection Open()
        {
            var connection = new SqliteConnection("Data Source=:memory:");
            connection.Open();
            using (var command = connection.CreateCommand())
            {
                // The ERP's thread pool opens connections at once: wait for a lock rather than fail.
                command.CommandText = "PRAGMA busy_timeout = 30000; ATTACH DATABASE @File AS dbo";
                command.Parameters.AddWithValue("@File", Environment.GetEnvironmentVariable("ECAPI_DB") ?? "ECApi.db");
                command.ExecuteNonQuery();
            }
            return connection;
        }

        /// <summary>
        /// A param is null, a SqlParameterList, or an object whose properties are the parameters.
        /// SQLite reads ISNULL as an operator, so T-SQL's ISNULL( becomes IFNULL(.
        /// </summary>
        private static SqliteCommand CreateCommand(SqliteConnection connection, string sql, object param)
        {
            var command = connection.CreateCommand();
            command.CommandText = Regex.Replace(sql, @"\bISNULL\s*\(", "IFNULL(", RegexOptions.IgnoreCase);
            var list = param as SqlParameterList;
            if (list == null && param != null)
            {
                list = new SqlParameterList();
                foreach (var property in param.GetType().GetProperties())
                    list.Add(property.Name, property.GetValue(param, null));
            }
            if (list != null)
                foreach (var parameter in list)
                    command.Parameters.AddWithValue("@" + parameter.Key, parameter.Value ?? DBNull.Value);
            return command;
        }

        [SqliteFunction(Name = "GETDATE", Arguments = 0, FuncType = FunctionType.Scalar)]
        private class GetDate : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            }
        }
    }
}
