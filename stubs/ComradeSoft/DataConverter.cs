// Stand-in for ComradeSoft.Common's converter, which cannot be had here.
using System;
using System.Globalization;

namespace ComradeSoft.Common
{
    public class DataConverter
    {
        /// <summary>The value as an int: 0 for null, DBNull or no number.</summary>
        public static int ToInt(object value)
        {
            int result;
            int.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), out result);
            return result;
        }
    }
}
