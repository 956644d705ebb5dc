// Stand-in for ComradeSoft.SqlClient's entity reader, which cannot be had here: the rows of the
// table named after T, mapped onto T's properties by column name.
using System;
using System.Collections.Generic;
using System.Data;

namespace ComradeSoft.SqlClient
{
    public class EntityHelper
    {
        public static List<T> GetListByWhere_NoLock<T>(string where, object param, string orderBy) where T : new()
        {
            string sql = "SELECT * FROM dbo." + typeof(T).Name + " " + where;
            if (!string.IsNullOrEmpty(orderBy))
                sql += " ORDER BY " + orderBy;
            DataTable table = new SQLHelper().ExecuteDataTable(sql, param);
            var list = new List<T>();
            foreach (DataRow row in table.Rows)
            {
                T item = new T();
                foreach (var property in typeof(T).GetProperties())
                    if (table.Columns.Contains(property.Name) && row[property.Name] != DBNull.Value)
                        property.SetValue(item, Convert.ChangeType(row[property.Name], property.PropertyType), null);
                list.Add(item);
            }
            return list;
        }
    }
}
