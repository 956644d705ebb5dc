/*
 * Drives AopContext jobs that load plug-ins and bill-data builders by module code and platform.
 * Each test checks both the SynchResult and what lands in GYAPIBillLog. Enable switches a module
 * on for a platform first. Upload answers with JST- plus the bill's first column, so JST-T1 shows
 * the payload was built from the ECTrade row.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using ECApi.Base;
using Xunit;

namespace ECApiHelper.Tests
{
    /// <summary>Jobs that load the stand-in plug-ins from EcApiAssembly/.</summary>
    public class PluginJobsTests : DatabaseTest
    {
        private static string BillLog(string module, string billId)
        {
            // IFNULL stops a null gyCode from nulling the whole text, so a failed bill reads "0|".
            // No row at all gives null.
            return Text("SELECT IsSuccee || '|' || IFNULL(gyCode, '') FROM GYAPIBillLog WHERE ModuleId = @module AND ItemNo = @billId", new { module, billId });
        }

        [Fact]
        public void SynchBillTbUploadsOnceAndLogsEachResult()
        {
            Enable("ECTradeBill", "聚水潭");
            Sql("INSERT INTO ECTrade (TradeId, Status) VALUES ('T1', 'WAIT_SELLER_SEND_GOODS')");

            Assert.True(AopContext.SynchBill_Tb("ECTradeBill", "T1", Branch).IsSuccess);
            Assert.Equal("1|JST-T1", BillLog("ECTradeBill", "T1"));
            // A second push of a bill that already succeeded is skipped, not uploaded again.
            Assert.Equal("单据重复推送-跳过", AopContext.SynchBill_Tb("ECTradeBill", "T1", Branch).errorDesc);

            // T404 has no ECTrade row, so Upload reads Rows[0] of an empty table. The test expects
            // a failed result, logged as 0 with no code.
            SynchResult missing = AopContext.SynchBill_Tb("ECTradeBill", "T404", Branch);
            Assert.False(missing.IsSuccess);
            Assert.Equal("0|", BillLog("ECTradeBill", "T404"));
        }

        [Fact]
        public void SynchBillTbBuildsEachPayloadForItsOwnPlatform()
        {
            Enable("ECTradeBill", "淘宝");
            Enable("ECTradeBill", "聚水潭");
            Sql("INSERT INTO ECTrade (TradeId, Status) VALUES ('T1', 'WAIT_SELLER_SEND_GOODS')");
            var dicWhere = new Dictionary<string, string>();

            // Both platforms are on. The result names 聚水潭, and the caller's dictionary comes back
            // holding SynchPlatform.
            Assert.Equal("聚水潭-上传成功", AopContext.SynchBill_Tb("ECTradeBill", "T1", Branch, dicWhere).errorDesc);
            Assert.Equal("聚水潭", dicWhere["SynchPlatform"]);
        }

        [Fact]
        public void JstRefundRePushesTheLoggedTradeFirst()
        {
            Enable("ECReturnRefund", "聚水潭");
            Enable("ECTradeBill", "聚水潭");
            Sql("INSERT INTO ECTrade (TradeId, Status) VALUES ('T1', 'WAIT_BUYER_CONFIRM_GOODS')");
            Sql("INSERT INTO ECReturn (ReturnId, TradeId, Status) VALUES ('R1', 'T1', '同意'), ('R2', 'T2', '同意')");
            AopContext.SaveBillLog("TradeOrders", "T1", "", true, Branch, "G1", "聚水潭");

            // R1's trade T1 has a logged TradeOrders success. The test expects that log turned to
            // 0 with G1 kept, T1 re-uploaded under ECTradeBill, then R1 uploaded.
            Assert.True(AopContext.SynchBill_Tb("ECReturnRefund", "R1", Branch).IsSuccess);
            Assert.Equal("0|G1", BillLog("TradeOrders", "T1"));
            Assert.Equal("1|JST-T1", BillLog("ECTradeBill", "T1"));
            Assert.Equal("1|JST-R1", BillLog("ECReturnRefund", "R1"));

            // R2's trade T2 was never logged, so R2 is skipped and leaves no log row.
            Assert.Equal("单据未上传，跳过", AopContext.SynchBill_Tb("ECReturnRefund", "R2", Branch).errorDesc);
            Assert.Null(BillLog("ECReturnRefund", "R2"));
        }

        [Fact]
        public void OtherPlatformsSkipRefusedRefunds()
        {
            Enable("ECReturnRefund", "淘宝");
            Sql("INSERT INTO ECReturn (ReturnId, TradeId, Status) VALUES ('R1', 'T1', '拒绝申请')");

            // For 淘宝, a refund with status 拒绝申请 is skipped rather than uploaded.
            Assert.Equal("单据未同意，跳过", AopContext.SynchBill_Tb("ECReturnRefund", "R1", Branch).errorDesc);
        }

        [Fact]
        public void SynchBillQueuesTheUpload()
        {
            Enable("ECTradeBill", "聚水潭");
            Sql("INSERT INTO ECTrade (TradeId, Status) VALUES ('T1', 'WAIT_SELLER_SEND_GOODS')");

            AopContext.SynchBill("ECTradeBill", "T1", Branch);

            // SynchBill returns before the upload is done, so the test polls the log every 50 ms
            // for up to ten seconds.
            var clock = Stopwatch.StartNew();
            while (BillLog("ECTradeBill", "T1") == null && clock.ElapsedMilliseconds < 10000)
                Thread.Sleep(50);
            Assert.Equal("1|JST-T1", BillLog("ECTradeBill", "T1"));
        }

        [Fact]
        public void DownloadDataAnswersFromThePlatformPlugin()
        {
            Enable("TradeDeliverys", "聚水潭");
            var download = new SynchDownload { BranchId = Branch, ModuleCode = "TradeDeliverys", PlatformType = EcPlatformType.聚水潭 };

            SynchResult result = AopContext.DownloadData(download);
            Assert.True(result.IsSuccess);
            Assert.Equal("聚水潭-下载完成:TradeDeliverys,分支1", result.errorDesc);
            // A second call reuses the loaded plug-in rather than loading another copy.
            int copies = AppDomain.CurrentDomain.GetAssemblies().Count(a => a.GetName().Name == "ECApi.Jst");
            AopContext.DownloadData(download);
            Assert.Equal(copies, AppDomain.CurrentDomain.GetAssemblies().Count(a => a.GetName().Name == "ECApi.Jst"));

            // 淘宝 has its module switch on, yet the test expects no plug-in found, with the
            // platform prefix on the message.
            Enable("TradeDeliverys", "淘宝");
            download.PlatformType = EcPlatformType.淘宝;
            result = AopContext.DownloadData(download);
            Assert.False(result.IsSuccess);
            Assert.Equal("淘宝-找不到电商模块信息", result.errorDesc);
        }

        [Fact]
        public void QimenDownloadDataTreatsAPluginWithoutItAsNothingToDo()
        {
            Enable("TradeDeliverys", "聚水潭");
            Enable("ECTradeBill", "聚水潭");
            var download = new SynchDownload { BranchId = Branch, ModuleCode = "TradeDeliverys", PlatformType = EcPlatformType.聚水潭 };

            // TradeDeliverys implements IQiMenSynch and answers through Download.
            Assert.Equal("聚水潭-下载完成:TradeDeliverys,分支1", AopContext.QimenDownloadData(download).errorDesc);

            download.ModuleCode = "ECTradeBill";
            // ECTradeBill lacks IQiMenSynch: the test expects success with a null errorDesc, not
            // an error.
            SynchResult result = AopContext.QimenDownloadData(download);
            Assert.True(result.IsSuccess);
            Assert.Null(result.errorDesc);
        }

        [Fact]
        public void CreadeDownloadBillKeepsTheBillFromGoingBack()
        {
            Enable("ECTradeBill", "聚水潭");
            Sql("INSERT INTO ECTrade (TradeId, Status) VALUES ('T1', 'WAIT_SELLER_SEND_GOODS')");

            var bill = new DBillData { PlatformType = EcPlatformType.聚水潭, ModuleCode = "ECTradeBill", BillId = "T1" };
            // This records T1 in GYAPIBillDownloadLog for 聚水潭. A later upload of T1 to the same
            // platform is then skipped, so a downloaded bill is not sent back.
            Assert.True(AopContext.CreadeDownloadBill(bill).IsSuccess);

            Assert.Equal("当前平台推送单据-跳过", AopContext.SynchBill_Tb("ECTradeBill", "T1", Branch).errorDesc);
        }

        [Fact]
        public void GetSynchDataReadsTheBillRows()
        {
            Sql("INSERT INTO ErpNetSaleSendBill (SaleSendBillId, TradeId) VALUES ('S1', 'T1')");

            // The builder is chosen by module code; ECNetSaleSendBill reads ErpNetSaleSendBill by
            // SaleSendBillId.
            SynchData data = AopContext.GetSynchData("ECNetSaleSendBill", "S1", null);
            Assert.Equal("T1", data.Datas.Tables[0].Rows[0]["TradeId"]);
            // An unknown module yields null, not an exception.
            Assert.Null(AopContext.GetSynchData("NoSuchModule", "S1", null));
        }
    }
}
