/*
 * Plain objects passed between callers, AopContext and plug-ins. Download, upload and
 * bill-generation requests go in, and a SynchResult comes back.
 */
using System.Data;

namespace ECApi.Base
{
    /// <summary>
    /// 接口调用结果
    /// </summary>
    public class SynchResult
    {
        public bool IsSuccess { get; set; }

        /// <summary>
        /// This holds a message on success too. The tests read it as platform name, a hyphen, then
        /// the plug-in's text, e.g. 聚水潭-上传成功.
        /// </summary>
        public string errorDesc { get; set; }

        /// <summary>
        /// 平台返回的单号，上传成功后记为 gyCode
        /// </summary>
        public string code { get; set; }
    }

    /// <summary>
    /// 数据下载参数
    /// </summary>
    public class SynchDownload
    {
        public long BranchId { get; set; }

        /// <summary>
        /// In the tests, module codes equal plug-in class names, such as TradeDeliverys or
        /// ECTradeBill.
        /// </summary>
        public string ModuleCode { get; set; }

        public EcPlatformType PlatformType { get; set; }
    }

    /// <summary>
    /// 数据上传参数
    /// </summary>
    public class SynchUpload
    {
        public string ModuleCode { get; set; }

        public EcPlatformType PlatformType { get; set; }

        public long BranchId { get; set; }

        public string BillId { get; set; }

        /// <summary>
        /// 单据数据，由 IBillSynchData 生成
        /// </summary>
        public DataSet Datas { get; set; }
    }

    /// <summary>
    /// 单据同步数据
    /// </summary>
    public class SynchData
    {
        /// <summary>
        /// The shown builders put one table here, named after the bill's source table. A bill with
        /// no row gives an empty table, not null.
        /// </summary>
        public DataSet Datas { get; set; }
    }

    /// <summary>
    /// 下载生成单据参数
    /// </summary>
    public class DBillData
    {
        public EcPlatformType PlatformType { get; set; }

        public string ModuleCode { get; set; }

        public string BillId { get; set; }
    }
}
