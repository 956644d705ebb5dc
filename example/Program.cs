using System;
using System.IO;
using ComradeSoft.SqlClient;
using ECApi.Base;
using ECApiHelper;

namespace ECApiHelper.Example
{
    /// <summary>
    /// Does the ERP's part: makes a fresh database from the schema, turns on sync for branch 1 and
    /// the ECTradeBill module for 聚水潭, adds a trade, then uploads it and downloads through AopContext.
    /// </summary>
    public class Program
    {
        public static void Main()
        {
            const long branchId = 1;
            const string tradeId = "T1001";
            File.Delete(Environment.GetEnvironmentVariable("ECAPI_DB") ?? "ECApi.db");
            SQLHelper helper = new SQLHelper();
            helper.ExecuteNonQuery(File.ReadAllText("Schema.sql"), null);
            helper.ExecuteNonQuery("INSERT INTO GYAPISetting (BranchId, IsSynch) VALUES (@BranchId, 1)", new { BranchId = branchId });
            helper.ExecuteNonQuery("INSERT INTO GYAPIBillSynch (BranchId, ModularId, SynchPlatform, IsSynch, IsUpload) VALUES (@BranchId, @ModularId, @SynchPlatform, 1, 1)",
                new { BranchId = branchId, ModularId = ECApiModuleCode.网售订单, SynchPlatform = EcPlatformType.聚水潭.ToString() });
            helper.ExecuteNonQuery("INSERT INTO ECTrade (TradeId, Status) VALUES (@TradeId, 'WAIT_SELLER_SEND_GOODS')", new { TradeId = tradeId });

            Print("SynchBill_Tb", AopContext.SynchBill_Tb(ECApiModuleCode.网售订单, tradeId, branchId));
            Print("DownloadData", AopContext.DownloadData(new SynchDownload { BranchId = branchId, ModuleCode = ECApiModuleCode.网售订单, PlatformType = EcPlatformType.聚水潭 }));
        }

        private static void Print(string job, SynchResult result)
        {
            Console.WriteLine(job + ": IsSuccess=" + result.IsSuccess + ", errorDesc=" + result.errorDesc);
        }
    }
}
