/*
 * Routes ERP sync requests to per-platform plug-in assemblies in the EcApiAssembly folder and
 * records each upload's outcome in GYAPIBillLog. Most public entry points first check that
 * GYAPISetting exists and that syncing is switched on for the branch and for the module and
 * platform pair. GetAssemblyPath then picks the dll and type name, the file bytes go through
 * LoadAssembly, and the created instance does the work. UploadData also skips bills already pushed
 * successfully or downloaded from the same platform, and it writes each plug-in result through
 * SaveBillLog, which CheckBill reads later. SynchBill and SynchBill_Tb send one bill to every
 * platform configured for upload: the first on the thread pool, the second inline.
 */
using ComradeSoft.Common;
using ComradeSoft.SqlClient;
using ECApi.Base;
using ECApi.Base.SqlEntity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Web;

namespace ECApiHelper
{
    /// <summary>
    /// Static entry points between the ERP and the platform plug-ins. Every call reads the plug-in
    /// file; a file is loaded as a new assembly only when its bytes differ from the copy already
    /// loaded.
    /// </summary>
    public class AopContext
    {
        #region 数据下载
        /// <summary>
        /// 数据下载
        /// </summary>
        /// <param name="downloadData"></param>
        /// <returns></returns>
        public static SynchResult DownloadData(SynchDownload downloadData)
        {
            // A missing settings table is reported as a missing module permission. It is returned
            // as a failed result rather than thrown.
            SQLHelper helper = new SQLHelper();

            SynchResult result = new SynchResult();

            if (!helper.CheckTable("GYAPISetting"))
            {
                result.IsSuccess = false;
                result.errorDesc = "请确认是否有当前模块权限";
                return result;
            }

            //判断API参数设置
            string sqlStr = "SELECT IsSynch FROM GYAPISetting WHERE BranchId='" + downloadData.BranchId.ToString() + "'";
            // Sync must be switched on for the branch before any plug-in is touched; a false here
            // returns without reading a dll.
            bool isCheck = helper.ExecuteScalar_Bool(sqlStr, null);
            if (!isCheck)
            {
                result.IsSuccess = false;
                result.errorDesc = "请检查电商API参数设置信息，当前同步已关闭";
                return result;
            }

            //判断API单据设置
            sqlStr = "SELECT IsSynch FROM GYAPIBillSynch WHERE BranchId='" + downloadData.BranchId.ToString() + "' AND ModularId = @ModularId AND SynchPlatform = @SynchPlatform";
            // This second gate works per module and platform pair. A null ModuleCode is bound as
            // an empty string, so it can only match rows whose ModularId is empty.
            isCheck = helper.ExecuteScalar_Bool(sqlStr, new { ModularId = downloadData.ModuleCode ?? "", SynchPlatform = downloadData.PlatformType.ToString() });
            if (!isCheck)
            {
                result.IsSuccess = false;
                result.errorDesc = "请检查电商API单据设置信息，当前同步已关闭";
                return result;
            }

            try
            {
                string strType = "";
                // This throws when the platform has no case in GetAssemblyPath or its dll is
                // missing. The catch below turns that into a failed result with the platform
                // prefix.
                string assemblyPath = GetAssemblyPath(downloadData.PlatformType, downloadData.ModuleCode, out strType);

                using (FileStream fileStream = new FileStream(assemblyPath, FileMode.Open, FileAccess.Read))
                {
                    BinaryReader fileBinaryInfo = new BinaryReader(fileStream);
                    // The whole file is read into memory first so LoadAssembly can compare it byte
                    // for byte with the copy already loaded.
                    byte[] bs = fileBinaryInfo.ReadBytes((int)fileStream.Length);
                    fileBinaryInfo.Close();
                    fileStream.Close();

                    Assembly assembly = LoadAssembly(assemblyPath, bs);
                    // CreateInstance matches the type name ignoring case and yields null when the
                    // plug-in has no such type. In that case the freshly built result is returned
                    // unchanged at the end of the method.
                    ISynch dll = (ISynch)assembly.CreateInstance(strType, true);

                    if (dll != null)
                    {
                        result = dll.Download(downloadData);
                        // The platform name is always prepended, so an empty description from the
                        // plug-in comes back as the platform name followed by a hyphen.
                        result.errorDesc = downloadData.PlatformType + "-" + result.errorDesc;
                        return result;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions go to the file log only; download failures write no GYAPIBillLog row.
                Log.Instance.WriteLog("数据下载-[" + downloadData.ModuleCode + "]" + downloadData.PlatformType, ex);

                result.IsSuccess = false;
                result.errorDesc = downloadData.PlatformType + "-" + ex.Message;
                return result;
            }
            return result;
        }

         /// <summary>
        /// 奇门数据下载
        /// </summary>
        /// <param name="downloadData"></param>
        /// <returns></returns>
        public static SynchResult QimenDownloadData(SynchDownload downloadData)
        {
            // The gates and loading steps are the same as in DownloadData; only the interface cast
            // and the handling of a type that lacks it differ.
            SQLHelper helper = new SQLHelper();

            SynchResult result = new SynchResult();

            if (!helper.CheckTable("GYAPISetting"))
            {
                result.IsSuccess = false;
                result.errorDesc = "请确认是否有当前模块权限";
                return result;
            }

            //判断API参数设置
            string sqlStr = "SELECT IsSynch FROM GYAPISetting WHERE BranchId='" + downloadData.BranchId.ToString() + "'";
            bool isCheck = helper.ExecuteScalar_Bool(sqlStr, null);
            if (!isCheck)
            {
                result.IsSuccess = false;
                result.errorDesc = "请检查电商API参数设置信息，当前同步已关闭";
                return result;
            }

            //判断API单据设置
            sqlStr = "SELECT IsSynch FROM GYAPIBillSynch WHERE BranchId='" + downloadData.BranchId.ToString() + "' AND ModularId = @ModularId AND SynchPlatform = @SynchPlatform";
            isCheck = helper.ExecuteScalar_Bool(sqlStr, new { ModularId = downloadData.ModuleCode ?? "", SynchPlatform = downloadData.PlatformType.ToString() });
            if (!isCheck)
            {
                result.IsSuccess = false;
                result.errorDesc = "请检查电商API单据设置信息，当前同步已关闭";
                return result;
            }

            try
            {
                string strType = "";
                string assemblyPath = GetAssemblyPath(downloadData.PlatformType, downloadData.ModuleCode, out strType);

                using (FileStream fileStream = new FileStream(assemblyPath, FileMode.Open, FileAccess.Read))
                {
                    BinaryReader fileBinaryInfo = new BinaryReader(fileStream);
                    byte[] bs = fileBinaryInfo.ReadBytes((int)fileStream.Length);
                    fileBinaryInfo.Close();
                    fileStream.Close();

                    Assembly assembly = LoadAssembly(assemblyPath, bs);
                    IQiMenSynch dll = null;
                    try
                    {
                        // If the type exists but does not implement IQiMenSynch, the cast throws
                        // and dll stays null. The method then falls through and returns a result
                        // marked successful with no description, so a plug-in without this feature
                        // reads as a no-op.
                        dll = (IQiMenSynch)assembly.CreateInstance(strType, true);
                    }
                    catch (Exception)
                    {
                        result.IsSuccess = true; //该功能不存在
                    }
                    

                    if (dll != null)
                    {
                        result = dll.QimenDownload(downloadData);
                        result.errorDesc = downloadData.PlatformType + "-" + result.errorDesc;
                        return result;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Instance.WriteLog("数据下载-[" + downloadData.ModuleCode + "]" + downloadData.PlatformType, ex);

                result.IsSuccess = false;
                result.errorDesc = downloadData.PlatformType + "-" + ex.Message;
                return result;
            }
            return result;
        }
        #endregion

        #region 数据下载，生成单据
        /// <summary>
        /// 数据下载，生成单据
        /// </summary>
        /// <param name="billData"></param>
        /// <returns></returns>
        public static SynchResult CreadeDownloadBill(DBillData billData)
        {

            // Bill creation is gated only on the settings table existing. The branch and module
            // sync switches are not consulted here.
            SQLHelper helper = new SQLHelper();
            SynchResult result = new SynchResult();
            if (!helper.CheckTable("GYAPISetting"))
            {
                result.IsSuccess = false;
                result.errorDesc = "请确认是否有当前模块权限";
                return result;
            }

            try
            {
                string typeName = "";
                string assemblyPath = GetAssemblyPath(billData.PlatformType, billData.ModuleCode, out typeName);

                using (FileStream fileStream = new FileStream(assemblyPath, FileMode.Open, FileAccess.Read))
                {
                    BinaryReader fileBinaryInfo = new BinaryReader(fileStream);
                    byte[] bs = fileBinaryInfo.ReadBytes((int)fileStream.Length);
                    fileBinaryInfo.Close();
                    fileStream.Close();

                    Assembly assembly = LoadAssembly(assemblyPath, bs);
                    // A type that exists but does not implement ICreadeDownloadBill makes the cast
                    // throw, and the catch reports that as a failure.
                    ICreadeDownloadBill dll = (ICreadeDownloadBill)assembly.CreateInstance(typeName, true);

                    if (dll != null)
                    {
                        result = dll.CreadeDownloadBill(billData);
                        result.errorDesc = billData.PlatformType + "-" + result.errorDesc;
                        return result;
                    }
                }
            }
            catch (Exception ex)
            {
                // Besides the module and platform, the log entry carries BillId. No bill log row
                // is written on this path.
                Log.Instance.WriteLog("数据同步-[" + billData.ModuleCode + "]-[" + billData.BillId + "]" + billData.PlatformType, ex);
                result.IsSuccess = false;
                result.errorDesc = billData.PlatformType + "-" + ex.Message;
                return result;
            }
            // This is reached only when the plug-in has no type for the module, and it returns the
            // freshly constructed result.
            return result;
        }
        #endregion

        #region 数据上传
        /// <summary>
        /// 数据上传
        /// </summary>
        /// <param name="uploadData"></param>
        /// <returns></returns>
        public static SynchResult UploadData(SynchUpload uploadData)
        {
            SQLHelper helper = new SQLHelper();
            SynchResult result = new SynchResult();

            if (!helper.CheckTable("GYAPISetting"))
            {
                result.IsSuccess = false;
                result.errorDesc = "请确认是否有当前模块权限";
                return result;
            }
            //判断API参数设置
            string sqlStr = "SELECT IsSynch FROM GYAPISetting WHERE BranchId='" + uploadData.BranchId.ToString() + "'";
            bool isCheck = helper.ExecuteScalar_Bool(sqlStr, null);
            if (!isCheck)
            {
                result.IsSuccess = false;
                result.errorDesc = "请检查电商API参数设置信息，当前同步已关闭";
                return result;
            }

            //判断API单据设置
            sqlStr = "SELECT IsSynch FROM GYAPIBillSynch WHERE BranchId = '" + uploadData.BranchId.ToString() + "' AND ModularId = @ModularId AND SynchPlatform = @SynchPlatform";
            isCheck = helper.ExecuteScalar_Bool(sqlStr, new { ModularId = uploadData.ModuleCode ?? "", SynchPlatform = uploadData.PlatformType.ToString() });
            if (!isCheck)
            {
                result.IsSuccess = false;
                result.errorDesc = "请检查电商API单据设置信息，当前同步已关闭";
                return result;
            }

            try
            {
                //处理退款，聚水潭是重新推送原单，其他平台未同意的跳过
                if (uploadData.ModuleCode == ECApiModuleCode.退款单)
                {
                    // Refunds take one of two paths. For this platform, the original order or send
                    // bill is pushed again through UploadData_ECReturnRefund. For every other
                    // platform, a refund whose ECReturn status is one of the two listed values is
                    // skipped as a success.
                    if (uploadData.PlatformType == EcPlatformType.聚水潭)
                    {
                        // Null means neither the trade nor its send bill was ever logged for this
                        // platform, so there is nothing to resend and the refund is skipped as a
                        // success. A failed resend is returned as is. A successful one falls
                        // through, and the refund itself is then uploaded below.
                        var resultRefund = UploadData_ECReturnRefund(uploadData);
                        if (resultRefund == null)
                        {
                            result.IsSuccess = true;
                            result.errorDesc = "单据未上传，跳过";
                            return result;
                        }
                        else if (!resultRefund.IsSuccess)
                        {
                            result = resultRefund;
                            return result;
                        }
                    }
                    else
                    {
                        // Only the two listed statuses stop the upload here; any other status
                        // continues to the duplicate checks below.
                        string refundStatus = helper.ExecuteScalar_String("SELECT Status FROM dbo.ECReturn WHERE ReturnId=@ReturnId", new { ReturnId = uploadData.BillId });
                        if (refundStatus == "拒绝申请" || refundStatus == "已发起")
                        {
                            result.IsSuccess = true;
                            result.errorDesc = "单据未同意，跳过";
                            return result;
                        }
                    }
                }

                // The duplicate checks below are keyed by bill id, so a blank BillId bypasses both
                // and always reaches the plug-in.
                if (!string.IsNullOrWhiteSpace(uploadData.BillId))
                {
                    //判断已上传 且 上传平台相同 跳过
                    if (CheckBill(uploadData.ModuleCode, uploadData.BillId, uploadData.PlatformType.ToString()))
                    {
                        Log.Instance.WriteLog("数据同步-[" + uploadData.ModuleCode + "]-[" + uploadData.BillId + "]" + uploadData.PlatformType, "重复推送：跳过");
                        result.IsSuccess = true;
                        result.errorDesc = "单据重复推送-跳过";
                        return result;
                    }
                    //判断已下载 且 来源平台是上传平台 跳过
                    if (CheckDownloadBill(uploadData.ModuleCode, uploadData.BillId, uploadData.PlatformType.ToString()))
                    {
                        Log.Instance.WriteLog("数据同步-[" + uploadData.ModuleCode + "]-[" + uploadData.BillId + "]" + uploadData.PlatformType, "，当前平台推送单据：跳过");
                        result.IsSuccess = true;
                        result.errorDesc = "当前平台推送单据-跳过";
                        return result;
                    }
                }

                string strType = "";
                string assemblyPath = GetAssemblyPath(uploadData.PlatformType, uploadData.ModuleCode, out strType);

                using (FileStream fileStream = new FileStream(assemblyPath, FileMode.Open, FileAccess.Read))
                {
                    BinaryReader fileBinaryInfo = new BinaryReader(fileStream);
                    byte[] bs = fileBinaryInfo.ReadBytes((int)fileStream.Length);
                    fileBinaryInfo.Close();
                    fileStream.Close();

                    // The cache is shared with downloads and GetSynchData, so a dll replaced on
                    // disk is picked up on the next call of any of them.
                    Assembly assembly = LoadAssembly(assemblyPath, bs);
                    ISynch dll = (ISynch)assembly.CreateInstance(strType, true);

                    if (dll != null)
                    {
                        result = dll.Upload(uploadData);
                        // A description starting with this marker turns the result into a success,
                        // whatever the plug-in set. The bill log then records the bill as pushed,
                        // and later calls skip it.
                        if (!string.IsNullOrWhiteSpace(result.errorDesc) && result.errorDesc.StartsWith("404系统跳过")) //不同步调整，跳过返回
                            result.IsSuccess = true;
                        // Unlike downloads, the platform prefix is added only when there is a
                        // description, so an empty one stays empty in both the result and the log.
                        if (!string.IsNullOrWhiteSpace(result.errorDesc))
                            result.errorDesc = uploadData.PlatformType + "-" + result.errorDesc;
                        // Every plug-in result is recorded. A success makes CheckBill skip this
                        // bill for the same platform later, while a failure adds one to Num and
                        // leaves the bill eligible to be pushed again.
                        SaveBillLog(uploadData.ModuleCode, uploadData.BillId, result.errorDesc, result.IsSuccess, uploadData.BranchId, result.code, uploadData.PlatformType.ToString());
                        return result;
                    }
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;

                // The replacement text is used only for the bill log; the errorDesc returned below
                // still carries the raw exception message.
                if (message == "在位置 0 处没有任何行。")
                    message = "找不到单据信息，请检查是否已删除";

                // These messages are logged as a success, so CheckBill skips the bill later. The
                // result returned to the caller still reports failure.
                if (message == "单据来源不为:电商-不推送" || message == "单据来源:电商-不推送" || message.StartsWith("网售订单未上传"))// 订单来源平台跳过记录
                {
                    SaveBillLog(uploadData.ModuleCode, uploadData.BillId, message, true, uploadData.BranchId, "", uploadData.PlatformType.ToString());
                }
                else
                {
                    // Every other exception goes to both the file log and the bill log as a
                    // failure.
                    Log.Instance.WriteLog("数据同步-[" + uploadData.ModuleCode + "]-[" + uploadData.BillId + "]" + uploadData.PlatformType, ex);
                    SaveBillLog(uploadData.ModuleCode, uploadData.BillId, message, false, uploadData.BranchId, "", uploadData.PlatformType.ToString());
                }

                result.IsSuccess = false;
                result.errorDesc = uploadData.PlatformType + "-" + ex.Message;
                return result;
            }
            return result;
        }
        #endregion

        /// <summary>
        /// 单据同步线程
        /// </summary>
        /// <param name="uploadData"></param>
        public static void AsynUploadData(SynchUpload uploadData)
        {
            // The caller gets no result. The outcome is visible only through GYAPIBillLog and the
            // file log that UploadData writes.
            ThreadPool.QueueUserWorkItem(TpUploadData, uploadData); //启动一个线程
        }

        private static void TpUploadData(object objData)
        {
            // The state object is the SynchUpload that AsynUploadData queued.
            SynchUpload uploadData = (SynchUpload)objData;
            UploadData(uploadData);
        }

        /// <summary>
        /// 获取电商模块文件
        /// </summary>
        /// <param name="ModuleCode"></param>
        /// <returns></returns>
        private static string GetAssemblyPath(EcPlatformType PlatformType, string ModuleCode, out string typeName)
        {
            typeName = "";
            string assemblyPath = HttpRuntime.AppDomainAppPath;
            assemblyPath += "EcApiAssembly";

            // Each platform maps to one dll in the EcApiAssembly folder and to a type name built
            // from that dll's namespace, then .Synch., then the module code. For example,
            // ModuleCode TradeOrders gives a type name ending in .Synch.TradeOrders. A platform
            // with no case leaves typeName empty and the path ending in the folder name.
            switch (PlatformType)
            {
                case EcPlatformType.淘宝:
                    assemblyPath += "\\ECApi.GanYi.dll";
                    typeName = "ECApi.GanYi.Synch." + ModuleCode;
                    break;
                case EcPlatformType.聚水潭:
                    assemblyPath += "\\ECApi.Jst.dll";
                    typeName = "ECApi.Jst.Synch." + ModuleCode;
                    break;
                case EcPlatformType.贝森:
                    assemblyPath += "\\ECApi.Baison.dll";
                    typeName = "ECApi.Baison.Synch." + ModuleCode;
                    break;
                case EcPlatformType.有赞wms:
                    assemblyPath += "\\ECApi.YsWms.dll";
                    typeName = "ECApi.YsWms.Synch." + ModuleCode;
                    break;
                case EcPlatformType.用友T21:
                    assemblyPath += "\\ECApi.YonYou.dll";
                    typeName = "ECApi.YonYou.Synch." + ModuleCode;
                    break;
                case EcPlatformType.金蝶KIS:
                    assemblyPath += "\\ECApi.KingDee.dll";
                    typeName = "ECApi.KingDee.Synch." + ModuleCode;
                    break;
            }

            // Separators are written as backslashes and converted here, so the path is also valid
            // where the directory separator is a forward slash.
            assemblyPath = assemblyPath.Replace('\\', Path.DirectorySeparatorChar);
            // An unmapped platform also fails here, because its path names the folder rather than
            // a file and File.Exists returns false.
            if (!File.Exists(assemblyPath))
                throw new Exception("找不到电商模块信息");

            return assemblyPath;
        }

        /// <summary>
        /// Plug-ins loaded so far, by file, with the bytes each was loaded from.
        /// </summary>
        private static readonly Dictionary<string, KeyValuePair<byte[], Assembly>> loadedAssemblies = new Dictionary<string, KeyValuePair<byte[], Assembly>>();

        /// <summary>
        /// Returns the assembly already loaded from this file, and loads it again only when the
        /// file's bytes have changed, so the app domain holds one copy for each version of a dll.
        /// </summary>
        private static Assembly LoadAssembly(string assemblyPath, byte[] bs)
        {
            // The lock serialises lookups and loads, so concurrent uploads queued on the thread
            // pool cannot both load the same changed file or update the dictionary at the same
            // time.
            lock (loadedAssemblies)
            {
                KeyValuePair<byte[], Assembly> loaded;
                // A path is reloaded when it has no entry or when its stored bytes differ from the
                // ones just read. The comparison walks every byte, so a file replaced with
                // identical content reuses the existing assembly.
                if (!loadedAssemblies.TryGetValue(assemblyPath, out loaded) || !loaded.Key.SequenceEqual(bs))
                {
                    // The earlier assembly stays loaded in the app domain; only the dictionary
                    // entry is replaced with the new bytes and assembly.
                    loaded = new KeyValuePair<byte[], Assembly>(bs, Assembly.Load(bs));
                    loadedAssemblies[assemblyPath] = loaded;
                }
                return loaded.Value;
            }
        }

        public static SynchData GetSynchData(string ModuleCode, string BillId, Dictionary<string, string> dicWhere)
        {
            // Bill data always comes from this one dll, with the type named after the module code.
            // A missing file throws to the caller with the path in the message instead of becoming
            // a result.
            string typeName = "";

            string assemblyPath = HttpRuntime.AppDomainAppPath;
            assemblyPath += "EcApiAssembly\\ECApi.BillSynchData.dll";
            typeName = "ECApi.BillSynchData." + ModuleCode;
            assemblyPath = assemblyPath.Replace('\\', Path.DirectorySeparatorChar);

            if (!File.Exists(assemblyPath))
                throw new Exception("找不到电商模块信息" + assemblyPath);

            using (FileStream fileStream = new FileStream(assemblyPath, FileMode.Open, FileAccess.Read))
            {
                BinaryReader fileBinaryInfo = new BinaryReader(fileStream);
                byte[] bs = fileBinaryInfo.ReadBytes((int)fileStream.Length);
                fileBinaryInfo.Close();
                fileStream.Close();

                Assembly assembly = LoadAssembly(assemblyPath, bs);
                // This returns null when the data dll has no type for the module, and the callers
                // then skip that platform.
                IBillSynchData dll = (IBillSynchData)assembly.CreateInstance(typeName, true);

                if (dll != null)
                {
                    return dll.GetSynchData(BillId, dicWhere);
                }
            }

            return null;
        }

        public static void SynchBill(string ModuleId, string ItemNo, long BranchId, Dictionary<string, string> dicWhere = null)
        {
            int GyApiTypeControl = ECApiUtils.GetOptionIntByBranchId("_GyApiTypeControl", BranchId);
            // Only rows for this branch and module with both IsSynch and IsUpload set take part.
            // Each row gives one platform that the bill is pushed to.
            var list = EntityHelper.GetListByWhere_NoLock<GYAPIBillSynch>("WHERE BranchId = @BranchId AND ModularId = @ModuleId AND IsSynch = 1 AND IsUpload = 1",
                new { BranchId = BranchId, ModuleId = ModuleId }, null);
            // One dictionary is shared by every platform in the loop. SynchPlatform is set to each
            // platform in turn; other keys already present, such as the caller's, are kept.
            if (dicWhere == null)
                dicWhere = new Dictionary<string, string>();

            if (list != null)
            {
                foreach (var synchBill in list)
                {
                    if (string.IsNullOrWhiteSpace(synchBill.SynchPlatform))
                    {

                    }
                    else
                    {
                        dicWhere["SynchPlatform"] = synchBill.SynchPlatform;
                        // BranchId is added only when absent, so a value the caller already put in
                        // the dictionary wins over the parameter.
                        if (!dicWhere.ContainsKey("BranchId"))
                            dicWhere.Add("BranchId", BranchId.ToString());
                        // The data is built again for each platform, because the dictionary now
                        // names that platform. A null result skips the platform.
                        var data = GetSynchData(ModuleId, ItemNo, dicWhere);
                        if (data != null)
                        {
                            // The stored platform text is parsed ignoring case and must name an
                            // EcPlatformType member. Otherwise Enum.Parse throws, and the
                            // remaining platforms are not processed.
                            var PlatformType = (EcPlatformType)Enum.Parse(typeof(EcPlatformType), synchBill.SynchPlatform, true);

                            SynchUpload uploadData = new SynchUpload();
                            uploadData.ModuleCode = ModuleId;
                            uploadData.PlatformType = PlatformType;
                            uploadData.BranchId = BranchId;
                            uploadData.BillId = ItemNo;
                            uploadData.Datas = data.Datas;
                            // Each platform's upload is queued separately, so the uploads finish
                            // in no fixed order and this method returns before any of them
                            // completes.
                            AopContext.AsynUploadData(uploadData);
                        }
                    }
                }
            }
        }

        public static SynchResult SynchBill_Tb(string ModuleId, string ItemNo, long BranchId, Dictionary<string, string> dicWhere = null)
        {
            int GyApiTypeControl = ECApiUtils.GetOptionIntByBranchId("_GyApiTypeControl", BranchId);
            var list = EntityHelper.GetListByWhere_NoLock<GYAPIBillSynch>("WHERE BranchId = @BranchId AND ModularId = @ModuleId AND IsSynch = 1 AND IsUpload = 1",
                new { BranchId = BranchId, ModuleId = ModuleId }, null);
            if (dicWhere == null)
                dicWhere = new Dictionary<string, string>();
            SynchResult result = new SynchResult();
            // Starting as success means a bill with no configured platform, or none that yields
            // data, reports success.
            result.IsSuccess = true;
            if (list != null)
            {
                foreach (var synchBill in list)
                {
                    if (string.IsNullOrWhiteSpace(synchBill.SynchPlatform))
                    {

                    }
                    else
                    {
                        dicWhere["SynchPlatform"] = synchBill.SynchPlatform;
                        if (!dicWhere.ContainsKey("BranchId"))
                            dicWhere.Add("BranchId", BranchId.ToString());
                        var data = GetSynchData(ModuleId, ItemNo, dicWhere);
                        if (data != null)
                        {
                            var PlatformType = (EcPlatformType)Enum.Parse(typeof(EcPlatformType), synchBill.SynchPlatform, true);

                            SynchUpload uploadData = new SynchUpload();
                            uploadData.ModuleCode = ModuleId;
                            uploadData.PlatformType = PlatformType;
                            uploadData.BranchId = BranchId;
                            uploadData.BillId = ItemNo;
                            uploadData.Datas = data.Datas;
                            // Uploads run one after another on this thread and each overwrites
                            // result, so only the last platform's outcome is returned. For
                            // example, a failure on the first platform followed by a success on
                            // the second returns success.
                            result = AopContext.UploadData(uploadData);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 退款/退货上传
        /// 退款退订单：是退货的原单
        /// </summary>
        /// <param name="uploadData"></param>
        /// <returns></returns>
        private static SynchResult UploadData_ECReturnRefund(SynchUpload uploadData)
        {
            // Instead of the refund, the trade behind it is pushed again: the refund id leads to a
            // TradeId, and then either the logged TradeOrders row or the logged send bill for that
            // trade is used.
            var sqlhelp = new SQLHelper();
            string sql = "";
            // 如果已经上传过推送的是订单
            sql = "SELECT TradeId FROM dbo.EcReturn WHERE ReturnId = @ReturnId";
            string tradeId = sqlhelp.ExecuteScalar_String(sql, new { ReturnId = uploadData.BillId ?? "" });

            // This clears the success flag on ECReturnRefund rows keyed by the trade id.
            // UploadData logs the refund itself under the refund id, so that row is untouched.
            sql = "UPDATE dbo.GYAPIBillLog SET [IsSuccee] = 0 WHERE ModuleId = 'ECReturnRefund' AND PlatformType = '聚水潭' AND ItemNo=@ItemNo";
            sqlhelp.ExecuteNonQuery(sql, new { ItemNo = tradeId ?? "" });
            sql = "SELECT COUNT(1) FROM dbo.GYAPIBillLog WHERE ModuleId = 'TradeOrders' AND PlatformType = '聚水潭' AND ItemNo=@ItemNo";
            
            // The order path is taken when the trade was ever logged as TradeOrders for this
            // platform, whether that upload succeeded or not. Its flag is cleared, and the trade
            // is pushed again under the ECTradeBill module.
            if (sqlhelp.ExecuteScalar_Int(sql, new { ItemNo = tradeId ?? "" }) > 0)
            {
                sql = "UPDATE dbo.GYAPIBillLog SET [IsSuccee] = 0 WHERE ModuleId = 'TradeOrders' AND PlatformType = '聚水潭' AND ItemNo=@ItemNo";
                sqlhelp.ExecuteNonQuery(sql, new { ItemNo = tradeId ?? "" });
                return AopContext.SynchBill_Tb("ECTradeBill", tradeId, uploadData.BranchId);
            }
            else
            {
                sql = "SELECT SaleSendBillId FROM dbo.ErpNetSaleSendBill WHERE TradeId = @TradeId";
                string saleSendBillId = sqlhelp.ExecuteScalar_String(sql, new { TradeId = tradeId ?? "" });
                sql = "SELECT COUNT(1) FROM dbo.GYAPIBillLog WHERE ModuleId = 'ECNetSaleSendBill' AND PlatformType = '聚水潭' AND ItemNo=@ItemNo";
                // Otherwise the send bill for the trade is tried. Clearing its success flag
                // matters because SynchBill_Tb goes through UploadData, whose CheckBill would
                // otherwise skip a send bill already pushed to this platform.
                if (sqlhelp.ExecuteScalar_Int(sql, new { ItemNo = saleSendBillId ?? "" }) > 0)
                {
                    sql = "UPDATE dbo.GYAPIBillLog SET [IsSuccee] = 0 WHERE ModuleId = 'ECNetSaleSendBill' AND PlatformType = '聚水潭' AND ItemNo=@ItemNo";
                    sqlhelp.ExecuteNonQuery(sql, new { ItemNo = saleSendBillId ?? "" });
                    return AopContext.SynchBill_Tb("ECNetSaleSendBill", saleSendBillId, uploadData.BranchId);
                }
                else
                    return null;
            }
        }

        public static void SaveLog(string ApiName,
                                    string BillId,
                                    string RequstBody,
                                    string ResponseBody,
                                    bool IsSuccee,
                                    string ExceptionMsg,
                                    long BranchId)
        {

            // Request and response times both come from the database clock in one statement, so
            // they hold the same value. A null BillId is stored as an empty string.
            string sql = "INSERT INTO dbo.GYAPILog(ApiName,BillId ,RequstBody,RequstTime ,ResponseBody ,ResponseTime ,IsSuccee ,ExceptionMsg ,BranchId) VALUES (@ApiName ,@BillId ,@RequstBody,GETDATE() ,@ResponseBody ,GETDATE()  ,@IsSuccee ,@ExceptionMsg ,@BranchId)";

            SqlParameterList list = new SqlParameterList();
            list.Add("ApiName", ApiName);
            list.Add("BillId", BillId == null ? "" : BillId);
            list.Add("RequstBody", RequstBody);
            list.Add("ResponseBody", ResponseBody);
            list.Add("IsSuccee", IsSuccee);
            list.Add("ExceptionMsg", ExceptionMsg);
            list.Add("BranchId", BranchId);

            new SQLHelper().ExecuteNonQuery(sql, list);
        }

        public static void SaveBillLog(string ModuleId,
                                       string ItemNo,
                                       string ExceptionMsg,
                                       bool IsSuccee,
                                       long BranchId,
                                       string gyCode,
                                       string PlatformType)
        {
            // A blank bill number writes nothing, so such uploads never get a row that CheckBill
            // could find.
            if (string.IsNullOrWhiteSpace(ItemNo))
                return;
            // One row is kept per module, bill and platform. The first call inserts it with Num 1;
            // later calls update it in place and add one to Num, with a null Num counted as 0. For
            // example, a third attempt moves Num from 2 to 3.
            string sql = "SELECT COUNT(1) FROM GYAPIBillLog WHERE ModuleId=@ModuleId AND ItemNo=@ItemNo AND PlatformType=@PlatformType";
            SqlParameterList list = new SqlParameterList();
            list.Add("ModuleId", ModuleId);
            list.Add("ItemNo", ItemNo);
            list.Add("PlatformType", PlatformType);

            object objCheck = new SQLHelper().ExecuteScalar(sql, list);
            if (DataConverter.ToInt(objCheck) == 0)
            {
                sql = "INSERT INTO dbo.GYAPIBillLog( ModuleId ,ItemNo ,LogTime ,ExceptionMsg ,IsSuccee ,Num ,BranchId,gyCode,PlatformType) VALUES (@ModuleId,@ItemNo,GETDATE(),@ExceptionMsg,@IsSuccee,@Num,@BranchId,@gyCode,@PlatformType)";
                list = new SqlParameterList();
                list.Add("ModuleId", ModuleId);
                list.Add("ItemNo", ItemNo);
                list.Add("ExceptionMsg", ExceptionMsg);
                list.Add("IsSuccee", IsSuccee);
                list.Add("Num", 1);
                list.Add("BranchId", BranchId);
                list.Add("gyCode", gyCode);
                list.Add("PlatformType", PlatformType);
                new SQLHelper().ExecuteNonQuery(sql, list);
            }
            else
            {
                // A success overwrites gyCode, while a failure keeps the stored one, so the code
                // from the last success survives later failures.
                if (IsSuccee)
                {
                    sql = "UPDATE GYAPIBillLog SET IsSuccee = 1,LogTime=GETDATE(),ExceptionMsg=@ExceptionMsg,Num=ISNULL(Num,0)+1,gyCode=@gyCode WHERE ModuleId=@ModuleId AND ItemNo=@ItemNo AND PlatformType=@PlatformType";
                    list = new SqlParameterList();
                    list.Add("ModuleId", ModuleId);
                    list.Add("ItemNo", ItemNo);
                    list.Add("gyCode", gyCode);
                    list.Add("PlatformType", PlatformType);
                    list.Add("ExceptionMsg", ExceptionMsg);
                    new SQLHelper().ExecuteNonQuery(sql, list);

                    //上传成功后，如果订单是待发货商家已经处理，聚水潭上传成功后要切换订单状态，否则到聚水潭审核时会下发。（这种情况发生于，已经上传，但因为审核问题，切换了聚水潭上传配置）
                    if(ModuleId=="TradeOrders")
                    {
                        // This runs only on the update path. When a TradeOrders bill that already
                        // had a log row succeeds, a trade still in WAIT_SELLER_SEND_GOODS is moved
                        // to SELLER_HAS_PROCESSED. A first successful upload, which inserts the
                        // row instead, does not change the trade.
                        sql = "UPDATE ECTrade SET [Status] = 'SELLER_HAS_PROCESSED' WHERE TradeId = @ItemNo AND [Status] = 'WAIT_SELLER_SEND_GOODS'";
                        list = new SqlParameterList();
                        list.Add("ItemNo", ItemNo);
                        new SQLHelper().ExecuteNonQuery(sql, list);
                    }

                }
                else
                {
                    sql = "UPDATE GYAPIBillLog SET IsSuccee = 0,ExceptionMsg=@ExceptionMsg,Num=ISNULL(Num,0)+1,LogTime=GETDATE() WHERE ModuleId=@ModuleId AND ItemNo=@ItemNo AND PlatformType=@PlatformType";
                    list = new SqlParameterList();
                    list.Add("ModuleId", ModuleId);
                    list.Add("ItemNo", ItemNo);
                    list.Add("ExceptionMsg", ExceptionMsg);
                    list.Add("PlatformType", PlatformType);
                    new SQLHelper().ExecuteNonQuery(sql, list);
                }
            }
        }

        /// <summary>
        /// 判断单据是否同步
        /// </summary>
        /// <param name="ModuleId"></param>
        /// <param name="ItemNo"></param>
        /// <returns></returns>
        public static bool CheckBill(string ModuleId, string ItemNo, string PlatformType)
        {
            // The full stock update modules are never reported as synced, so they are pushed on
            // every call.
            if (ModuleId == ECApiModuleCode.全量库存更新
                || ModuleId == ECApiModuleCode.供应商全量库存更新
                || ModuleId == ECApiModuleCode.店铺全量库存更新)
                return false;

            // Only successful rows count. A bill with only failed attempts returns false and is
            // uploaded again.
            string sql = "SELECT COUNT(1) FROM GYAPIBillLog WHERE ModuleId=@ModuleId AND ItemNo=@ItemNo AND IsSuccee = 1 AND PlatformType=@PlatformType";
            SqlParameterList list = new SqlParameterList();
            list.Add("ModuleId", ModuleId);
            list.Add("ItemNo", ItemNo);
            list.Add("PlatformType", PlatformType);

            object objCheck = new SQLHelper().ExecuteScalar(sql, list);
            if (DataConverter.ToInt(objCheck) > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 判断单据是否为当前平台下载的单据
        /// </summary>
        /// <param name="ModuleId"></param>
        /// <param name="ItemNo"></param>
        /// <returns></returns>
        public static bool CheckDownloadBill(string ModuleId, string ItemNo, string PlatformType)
        {
            // Besides the full stock modules, the send bill cancel module is exempt, so a cancel
            // is pushed even to the platform the bill was downloaded from.
            if (ModuleId == ECApiModuleCode.全量库存更新
                || ModuleId == ECApiModuleCode.供应商全量库存更新
                || ModuleId == ECApiModuleCode.店铺全量库存更新
                || ModuleId == ECApiModuleCode.网售发货单取消
            )
                return false;

            // The download log stores the bill number in BillId rather than ItemNo; the parameter
            // is still named ItemNo.
            string sql = "SELECT COUNT(1) FROM GYAPIBillDownloadLog WHERE ModuleId=@ModuleId AND BillId=@ItemNo AND IsSuccee = 1 AND PlatformType=@PlatformType";
            SqlParameterList list = new SqlParameterList();
            list.Add("ModuleId", ModuleId);
            list.Add("ItemNo", ItemNo);
            list.Add("PlatformType", PlatformType);

            object objCheck = new SQLHelper().ExecuteScalar(sql, list);
            if (DataConverter.ToInt(objCheck) > 0)
                return true;
            else
                return false;
        }
    }
}
