// Stand-in for the 聚水潭 platform plug-in ECApi.Jst.dll: its open API cannot be had here, so the
// classes answer from the request instead of calling it.
using ComradeSoft.SqlClient;
using ECApi.Base;
using System.Data;

namespace ECApi.Jst.Synch
{
    public abstract class JstSynch : ISynch, ICreadeDownloadBill
    {
        /// <summary>Reads the bill's first row (an empty table throws) and answers with a code made from it.</summary>
        public SynchResult Upload(SynchUpload uploadData)
        {
            DataRow row = uploadData.Datas.Tables[0].Rows[0];
            return new SynchResult { IsSuccess = true, errorDesc = "上传成功", code = "JST-" + row[0] };
        }

        public SynchResult Download(SynchDownload downloadData)
        {
            return new SynchResult { IsSuccess = true, errorDesc = "下载完成:" + downloadData.ModuleCode + ",分支" + downloadData.BranchId };
        }

        /// <summary>Records the bill as downloaded from 聚水潭.</summary>
        public SynchResult CreadeDownloadBill(DBillData billData)
        {
            new SQLHelper().ExecuteNonQuery("INSERT INTO dbo.GYAPIBillDownloadLog (ModuleId, BillId, IsSuccee, PlatformType) VALUES (@ModuleId, @BillId, 1, @PlatformType)",
                new { ModuleId = billData.ModuleCode, BillId = billData.BillId, PlatformType = EcPlatformType.聚水潭.ToString() });
            return new SynchResult { IsSuccess = true, errorDesc = "生成单据:" + billData.BillId };
        }
    }

    public class ECTradeBill : JstSynch { }

    public class ECNetSaleSendBill : JstSynch { }

    public class ECReturnRefund : JstSynch { }

    public class TradeDeliverys : JstSynch, IQiMenSynch
    {
        public SynchResult QimenDownload(SynchDownload downloadData)
        {
            return Download(downloadData);
        }
    }
}
