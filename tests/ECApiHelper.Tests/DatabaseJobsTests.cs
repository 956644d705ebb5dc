/*
 * Tests AopContext's database-only jobs on a fresh schema per test. It covers call logging,
 * per-bill log upserts, success checks matched by platform, and the switch checks that refuse
 * download and upload. Each test seeds rows with Sql, calls AopContext, then reads back one
 * concatenated value with Text, so a single assertion covers several columns.
 */
using ECApi.Base;
using Xunit;

namespace ECApiHelper.Tests
{
    public class DatabaseJobsTests : DatabaseTest
    {
        [Fact]
        public void SaveLogWritesAnApiCallRow()
        {
            // The trailing 1|1 is the true success flag stored as 1, then Branch, which is 1.
            AopContext.SaveLog("trade.get", "T1", "{req}", "{resp}", true, "", Branch);

            Assert.Equal("trade.get|T1|{req}|{resp}|1|1", Text("SELECT ApiName || '|' || BillId || '|' || RequstBody || '|' || ResponseBody || '|' || IsSuccee || '|' || BranchId FROM dbo.GYAPILog"));
        }

        [Fact]
        public void SaveBillLogKeepsOneRowPerBillAndPlatformAndCountsAttempts()
        {
            // The trade row lets the test see that logging a TradeOrders success also changes
            // ECTrade.Status.
            Sql("INSERT INTO ECTrade (TradeId, Status) VALUES ('T1', 'WAIT_SELLER_SEND_GOODS')");

            // Two calls for T1 on 聚水潭 share one row: Num counts 2, and the latest call's flag,
            // gyCode and message win. 淘宝 makes a second row, and the blank bill id adds none, so
            // the count stays 2.
            AopContext.SaveBillLog("TradeOrders", "T1", "timeout", false, Branch, "", "聚水潭");
            AopContext.SaveBillLog("TradeOrders", "T1", "ok", true, Branch, "G1", "聚水潭");
            AopContext.SaveBillLog("TradeOrders", "T1", "ok", true, Branch, "G2", "淘宝");
            AopContext.SaveBillLog("TradeOrders", " ", "ok", true, Branch, "G3", "聚水潭");

            Assert.Equal("2", Text("SELECT COUNT(1) FROM GYAPIBillLog"));
            Assert.Equal("2|1|G1|ok", Text("SELECT Num || '|' || IsSuccee || '|' || gyCode || '|' || ExceptionMsg FROM GYAPIBillLog WHERE PlatformType = '聚水潭'"));
            Assert.Equal("SELLER_HAS_PROCESSED", Text("SELECT Status FROM ECTrade"));
        }

        [Fact]
        public void CheckBillAndCheckDownloadBillMatchSuccessOnTheSamePlatform()
        {
            AopContext.SaveBillLog("ECTradeBill", "T1", "", true, Branch, "G1", "聚水潭");
            AopContext.SaveBillLog("WarehouseStockAll", "S1", "", true, Branch, "", "聚水潭");
            Sql("INSERT INTO GYAPIBillDownloadLog (ModuleId, BillId, IsSuccee, PlatformType) VALUES ('ECTradeBill', 'T2', 1, '聚水潭'), ('WarehouseStockAll', 'S1', 1, '聚水潭')");

            // CheckBill is true only for a logged success with the same module, bill and platform
            // text. WarehouseStockAll answers false in both checks even though it is logged.
            Assert.True(AopContext.CheckBill("ECTradeBill", "T1", "聚水潭"));
            Assert.False(AopContext.CheckBill("ECTradeBill", "T1", "淘宝"));
            Assert.False(AopContext.CheckBill("WarehouseStockAll", "S1", "聚水潭"));
            Assert.True(AopContext.CheckDownloadBill("ECTradeBill", "T2", "聚水潭"));
            Assert.False(AopContext.CheckDownloadBill("ECTradeBill", "T2", "淘宝"));
            Assert.False(AopContext.CheckDownloadBill("WarehouseStockAll", "S1", "聚水潭"));
        }

        [Fact]
        public void DownloadAndUploadRefuseWhenSwitchedOff()
        {
            var download = new SynchDownload { BranchId = Branch, ModuleCode = "ECTradeBill", PlatformType = EcPlatformType.聚水潭 };
            var upload = new SynchUpload { BranchId = Branch, ModuleCode = "ECTradeBill", PlatformType = EcPlatformType.聚水潭, BillId = "T1" };

            // Each step switches off one more layer, and the message shows which check refused:
            // first the branch switch, then the module, which is on for 淘宝 but not 聚水潭, then a
            // missing GYAPISetting table.
            Sql("INSERT INTO GYAPISetting (BranchId, IsSynch) VALUES (@Branch, 0)", new { Branch });
            AssertRefused("请检查电商API参数设置信息，当前同步已关闭", download, upload);

            // The module is on for another platform only: 聚水潭 stays off.
            Enable("ECTradeBill", "淘宝");
            AssertRefused("请检查电商API单据设置信息，当前同步已关闭", download, upload);

            Sql("DROP TABLE GYAPISetting");
            AssertRefused("请确认是否有当前模块权限", download, upload);
            // Refusals write no bill log row.
            Assert.Equal("0", Text("SELECT COUNT(1) FROM GYAPIBillLog"));
        }

        private static void AssertRefused(string message, SynchDownload download, SynchUpload upload)
        {
            // DownloadData, QimenDownloadData and UploadData must all refuse with the same
            // message.
            foreach (var result in new[] { AopContext.DownloadData(download), AopContext.QimenDownloadData(download), AopContext.UploadData(upload) })
            {
                Assert.False(result.IsSuccess);
                Assert.Equal(message, result.errorDesc);
            }
        }
    }
}
