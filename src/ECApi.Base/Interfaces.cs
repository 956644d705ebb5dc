/*
 * Contracts for platform plug-ins and bill-data builders. One class may take several of them: for
 * example, a plug-in can implement ISynch and ICreadeDownloadBill and add IQiMenSynch only where
 * it needs it.
 */
using System.Collections.Generic;

namespace ECApi.Base
{
    /// <summary>
    /// 电商平台插件：数据下载、上传
    /// </summary>
    public interface ISynch
    {
        SynchResult Download(SynchDownload downloadData);

        SynchResult Upload(SynchUpload uploadData);
    }

    /// <summary>
    /// 电商平台插件：奇门数据下载
    /// </summary>
    public interface IQiMenSynch
    {
        /// <summary>
        /// This is optional: the tests expect QimenDownloadData on a plug-in without it to succeed
        /// with a null errorDesc.
        /// </summary>
        SynchResult QimenDownload(SynchDownload downloadData);
    }

    /// <summary>
    /// 电商平台插件：数据下载，生成单据
    /// </summary>
    public interface ICreadeDownloadBill
    {
        SynchResult CreadeDownloadBill(DBillData billData);
    }

    /// <summary>
    /// 单据数据生成插件（ECApi.BillSynchData）：类名为模块编码
    /// </summary>
    public interface IBillSynchData
    {
        /// <summary>
        /// dicWhere may be null, as the tests pass it.
        /// </summary>
        SynchData GetSynchData(string billId, Dictionary<string, string> dicWhere);
    }
}
