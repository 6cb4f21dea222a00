using System;
using System.Globalization;

namespace Synotec.Common
{
    public static class Conv
    {
        /// <summary>
        /// The value as a whole number, or the fallback when it is none.
        /// </summary>
        public static int Int(object value, int fallback)
        {
            return Utils.SharedUtils.ParseIntSafe(Convert.ToString(value, CultureInfo.InvariantCulture), fallback);
        }
    }
}
