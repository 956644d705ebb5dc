// Stand-in for the ERP's payload builder ECApi.BillSynchData.dll, which cannot be had here: each
// class, named after its module, reads its bill's rows into the DataSet that UploadData hands to
// the platform plug-in. A bill with no row gives an empty table.
using System.Collections.Generic;
using System.Data;
using ComradeSoft.SqlClient;
using ECApi.Base;

namespace ECApi.BillSynchData
{
    public abstract class BillRows : IBillSynchData
    {
        private readonly string table;
        private readonly string keyColumn;

        protected BillRows(string table, string keyColumn)
        {
            this.table = table;
            this.keyColumn = keyColumn;
        }

        public SynchData GetSynchData(string billId, Dictionary<string, string> dicWhere)
        {
            DataTable rows = new SQLHelper().ExecuteDataTable("SELECT * FROM dbo." + table + " WHERE " + keyColumn + " = @BillId", new { BillId = billId ?? "" });
            rows.TableName = table;
            SynchData data = new SynchData { Datas = new DataSet() };
            data.Datas.Tables.Add(rows);
            return data;
        }
    }

    public class ECTradeBill : BillRows
    {
        public ECTradeBill() : base("ECTrade", "TradeId") { }
    }

    public class ECNetSaleSendBill : BillRows
    {
        public ECNetSaleSendBill() : base("ErpNetSaleSendBill", "SaleSendBillId") { }
    }

    public class ECReturnRefund : BillRows
    {
        public ECReturnRefund() : base("ECReturn", "ReturnId") { }
    }
}
