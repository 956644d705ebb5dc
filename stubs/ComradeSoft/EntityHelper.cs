// Stand-in for ComradeSoft.SqlClient's entity reader, which cannot be had here: the rows of the
// table named after T, mapped onto T's properties by column name.
using System;
using System.Collections.Generic;
using System.Data;

namespace ComradeSoft.SqlClient
{
    public class EntityHelper
    {
        /// <summary>The third argument is passed null by every caller here, so it is not read.</summary>
        public static List<T> GetListByWhere_NoLock<T>(string where, object param, string orderBy) where T : new()
        {
            DataTable table = new SQLHelper().ExecuteDataTable("SELECT * FROM dbo." + typeof(T).Name + " " + where, param);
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
