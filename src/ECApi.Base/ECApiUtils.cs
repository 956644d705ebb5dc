/*
 * Reads one integer option for a branch from SysOption through SQLHelper. Each call runs a single
 * query and keeps no state.
 */
using ComradeSoft.SqlClient;

namespace ECApi.Base
{
    public class ECApiUtils
    {
        /// <summary>
        /// 读取分支的整数选项（表 SysOption），没有时为 0
        /// </summary>
        public static int GetOptionIntByBranchId(string optionName, long branchId)
        {
            string sql = "SELECT OptionValue FROM dbo.SysOption WHERE BranchId = @BranchId AND OptionName = @OptionName";
            // ExecuteScalar_Int returns 0 for no row, a NULL value or text that does not parse, so
            // a missing option reads the same as one set to 0.
            return new SQLHelper().ExecuteScalar_Int(sql, new { BranchId = branchId, OptionName = optionName });
        }
    }
}
