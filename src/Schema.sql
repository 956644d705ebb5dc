-- The ERP tables that ECApiHelper reads and writes, with only the columns that the code names.
CREATE TABLE dbo.GYAPISetting (BranchId bigint, IsSynch bit);
CREATE TABLE dbo.GYAPIBillSynch (BranchId bigint, ModularId nvarchar(50), SynchPlatform nvarchar(50), IsSynch bit, IsUpload bit);
CREATE TABLE dbo.GYAPIBillLog (ModuleId nvarchar(50), ItemNo nvarchar(50), LogTime datetime, ExceptionMsg nvarchar(4000), IsSuccee bit, Num int, BranchId bigint, gyCode nvarchar(100), PlatformType nvarchar(50));
CREATE TABLE dbo.GYAPIBillDownloadLog (ModuleId nvarchar(50), BillId nvarchar(50), IsSuccee bit, PlatformType nvarchar(50));
CREATE TABLE dbo.GYAPILog (ApiName nvarchar(100), BillId nvarchar(50), RequstBody nvarchar(4000), RequstTime datetime, ResponseBody nvarchar(4000), ResponseTime datetime, IsSuccee bit, ExceptionMsg nvarchar(4000), BranchId bigint);
CREATE TABLE dbo.ECTrade (TradeId nvarchar(50), Status nvarchar(50));
CREATE TABLE dbo.ECReturn (ReturnId nvarchar(50), TradeId nvarchar(50), Status nvarchar(50));
CREATE TABLE dbo.ErpNetSaleSendBill (SaleSendBillId nvarchar(50), TradeId nvarchar(50));
CREATE TABLE dbo.SysOption (BranchId bigint, OptionName nvarchar(50), OptionValue nvarchar(50));
