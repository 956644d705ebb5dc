namespace ECApiHelper
{
    /// <summary>
    /// Module codes are used in several places: as the last part of plug-in type names, as
    /// ModularId in GYAPIBillSynch, and as ModuleId in the log tables. Changing a value breaks
    /// plug-in lookup and matching with existing rows.
    /// </summary>
    public class ECApiModuleCode
    {
        /// <summary>
        /// 刷新Token
        /// </summary>
        public const string 刷新Token = "RefreshToken";

        /// <summary>
        /// 采购订单
        /// </summary>
        public const string 采购订单 = "PurchaseOrder";

        /// <summary>
        /// 采购入库指令
        /// </summary>
        public const string 采购入库指令 = "ReceiptNotice";

        /// <summary>
        /// 采购收货
        /// </summary>
        public const string 采购收货 = "PurchaseArrive";

        /// <summary>
        /// 采购退货
        /// </summary>
        public const string 采购退货 = "PurchaseReturn";

        /// <summary>
        /// 仓库调入
        /// </summary>
        public const string 仓库调入 = "WarehouseStockIn";

        /// <summary>
        /// 仓库调出
        /// </summary>
        public const string 仓库调出 = "WarehouseStockOut";

        /// <summary>
        /// 仓库出货
        /// </summary>
        public const string 仓库出货 = "WareDelivery";

        /// <summary>
        /// 库存调整
        /// </summary>
        public const string 库存调整 = "WarehouseStockAdjust";

        /// <summary>
        /// 库存盘点
        /// </summary>
        public const string 库存盘点 = "WarehouseStockTaking";

        /// <summary>
        /// 收店铺退货
        /// </summary>
        public const string 收店铺退货 = "ReceiptShopReturn";

        /// <summary>
        /// 收渠道退货
        /// </summary>
        public const string 收渠道退货 = "ReceiptCustomerReturn";

        /// <summary>
        /// 全量库存更新
        /// </summary>
        public const string 全量库存更新 = "WarehouseStockAll";
        /// <summary>
        /// 店铺全量库存更新
        /// </summary>
        public const string 店铺全量库存更新 = "CustomerStockAll";
        /// <summary>
        /// 供应商全量库存更新
        /// </summary>
        public const string 供应商全量库存更新 = "SupplyStockAll";

        /// <summary>
        /// 电商发货单下载
        /// </summary>
        public const string 电商发货单下载 = "TradeDeliverys";

        /// <summary>
        /// 电商退货单下载
        /// </summary>
        public const string 电商退货单下载 = "TradeReturn";

        /// <summary>
        /// 电商调拨下载
        /// </summary>
        public const string 电商调拨下载 = "TradeAllocate";

        /// <summary>
        /// 电商其他出入库下载
        /// </summary>
        public const string 电商其他出入库下载 = "TradeOtherInout";

        /// <summary>
        /// 网售发货单取消
        /// </summary>
        public const string 网售发货单取消 = "ECNetSaleSendBillCancel";

        /// <summary>
        /// 电商订单发货
        /// </summary>
        public const string 电商订单发货 = "ECNetSaleSendBillSend";

        /// <summary>
        /// 网售订单
        /// </summary>
        public const string 网售订单 = "ECTradeBill";

        /// <summary>
        /// 网售发货单
        /// </summary>
        public const string 网售发货单 = "ECNetSaleSendBill";

        /// <summary>
        /// 同步订单选择后批量同步
        /// </summary>
        public const string 电商订单 = "TradeOrders";

        /// <summary>
        /// 电商订单关闭
        /// </summary>
        public const string 电商订单关闭 = "ECTradeClose";

        /// <summary>
        /// 退款单
        /// </summary>
        public const string 退款单 = "ECReturnRefund";

        /// <summary>
        /// 退款退货单
        /// </summary>
        public const string 退款退货单 = "ECReturn";

        /// <summary>
        /// 电商库存调整
        /// </summary>
        public const string 电商库存调整 = "GYAPIWarehouseStockAdjust";

        /// <summary>
        /// 品牌资料
        /// </summary>
        public const string 品牌资料 = "BaseBrand";

        /// <summary>
        /// 类别资料
        /// </summary>
        public const string 类别资料 = "BaseCategory";

        /// <summary>
        /// 颜色资料
        /// </summary>
        public const string 颜色资料 = "BaseColor";

        /// <summary>
        /// 尺码资料
        /// </summary>
        public const string 尺码资料 = "BaseSize";

        /// <summary>
        /// 年份资料
        /// </summary>
        public const string 年份资料 = "BaseYears";

        /// <summary>
        /// 供应商资料
        /// </summary>
        public const string 供应商资料 = "SupplyInfo";

        /// <summary>
        /// 货品资料
        /// </summary>
        public const string 货品资料 = "GoodsInfo";

        /// <summary>
        /// 仓库资料
        /// </summary>
        public const string 仓库资料 = "WarehouseInfo";

        /// <summary>
        /// 店铺资料
        /// </summary>
        public const string 店铺资料 = "CustomerInfo";

        /// <summary>
        /// 店铺零售
        /// </summary>
        public const string 店铺零售 = "CustomerRetail";

        /// <summary>
        /// 店铺采购收货
        /// </summary>
        public const string 店铺采购收货 = "CustomerReceipt4";

        /// <summary>
        /// 店铺退货
        /// </summary>
        public const string 店铺退货 = "CustomerReturn";

        /// <summary>
        /// 店铺调出
        /// </summary>
        public const string 店铺调出 = "CustomerStockOut";

        /// <summary>
        /// 店铺调入
        /// </summary>
        public const string 店铺调入 = "CustomerStockIn";

        /// <summary>
        /// 收仓库出货
        /// </summary>
        public const string 收仓库出货 = "CustomerReceipt";

        /// <summary>
        /// 店铺采购退货
        /// </summary>
        public const string 店铺采购退货 = "CustPurchaseReturn";

        /// <summary>
        /// 店铺库存调整
        /// </summary>
        public const string 店铺库存调整 = "CustomerStockAdjust";

        /// <summary>
        /// 仓库调拨指令
        /// </summary>
        public const string 仓库调拨指令 = "Instruction1";

        /// <summary>
        /// 渠道退货指令
        /// </summary>
        public const string 渠道退货指令 = "Instruction3";

        /// <summary>
        /// 采购退货指令
        /// </summary>
        public const string 采购退货指令 = "PuReturnNotice";

        /// <summary>
        /// 自营退货指令
        /// </summary>
        public const string 自营退货指令 = "CustomerReturnNotice";

        /// <summary>
        /// 配货订单
        /// </summary>
        public const string 配货订单 = "CustomerSorting";

        /// <summary>
        /// 指令单完成
        /// </summary>
        public const string 指令单完成 = "InstructionComplete";

        /// <summary>
        /// 单据反审核
        /// </summary>
        public const string 单据反审核 = "OrderCancelInfo";

        /// <summary>
        /// 供应商库存调整
        /// </summary>
        public const string 供应商库存调整 = "SupplyStockAdjust";

        /// <summary>
        /// 客户应收款
        /// </summary>
        public const string 客户应收 = "FnReceivable";

        /// <summary>
        /// 商品仓位置
        /// </summary>
        public const string 商品库位 = "WarehouseAreaPosition";
    }
}
