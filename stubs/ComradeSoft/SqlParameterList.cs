// Stand-in for ComradeSoft.SqlClient's parameter list, which cannot be had here: names without
// the @, each bound as @Name.
using System.Collections.Generic;

namespace ComradeSoft.SqlClient
{
    public class SqlParameterList : Dictionary<string, object>
    {
    }
}
