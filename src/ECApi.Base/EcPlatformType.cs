/*
 * Because platforms are saved by name, renaming a member stops it matching rows already saved
 * under the old name.
 */
namespace ECApi.Base
{
    /// <summary>
    /// 电商平台。表中以名称文本保存（GYAPIBillSynch.SynchPlatform、日志的 PlatformType）
    /// </summary>
    public enum EcPlatformType
    {
        淘宝,
        聚水潭,
        贝森,
        有赞wms,
        用友T21,
        金蝶KIS
    }
}
