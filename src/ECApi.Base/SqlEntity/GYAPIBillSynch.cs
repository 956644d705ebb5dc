/*
 * Rows are read by matching the class name to the table and the property names to its columns. A
 * column with no match, or holding NULL, leaves the property at its default.
 */
namespace ECApi.Base.SqlEntity
{
    /// <summary>
    /// 表 GYAPIBillSynch 的一行：分支、模块在某平台的同步和上传开关
    /// </summary>
    public class GYAPIBillSynch
    {
        public long BranchId { get; set; }

        public string ModularId { get; set; }

        public string SynchPlatform { get; set; }

        public bool IsSynch { get; set; }

        public bool IsUpload { get; set; }
    }
}
