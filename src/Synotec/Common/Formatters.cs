using System;
using System.Globalization;

namespace Synotec.Common
{
    /// <summary>
    /// How a data-source cell is compared when a list is filtered on it.
    /// </summary>
    public enum FormulaValueType
    {
        Str,
        Num,
        Date
    }

    public static class ItemDataTypeExtensions
    {
        /// <summary>
        /// The FormulaValueType (as int) a column of this type is filtered as; null for columns that
        /// are not filtered (images, icons, coordinates).
        /// </summary>
        public static int? ConvertToFilterDataType(this ItemDataType type)
        {
            switch (type)
            {
                case ItemDataType.Number:
                case ItemDataType.Duration:
                    return (int)FormulaValueType.Num;
                case ItemDataType.DateTime:
                    return (int)FormulaValueType.Date;
                case ItemDataType.Image:
                case ItemDataType.Icon:
                case ItemDataType.GeoCoordinate:
                    return null;
                default:
                    return (int)FormulaValueType.Str;
            }
        }
    }

    /// <summary>
    /// Reads numbers as data sources and answers write them: invariant culture, "." decimals.
    /// </summary>
    public static class BaseNumberFormatter
    {
        /// <summary>
        /// The number in val, or defaultValue when it is not one. A duration ("1:30:00", "2.04:00")
        /// is read as its total seconds; a plain number stays a number either way.
        /// </summary>
        public static double GetNumeric(string val, double defaultValue, bool isDuration = false)
        {
            if (string.IsNullOrWhiteSpace(val))
                return defaultValue;
            double d;
            if (double.TryParse(val.Trim(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out d))
                return d;
            TimeSpan ts;
            if (isDuration && TimeSpan.TryParse(val.Trim(), CultureInfo.InvariantCulture, out ts))
                return ts.TotalSeconds;
            return defaultValue;
        }

        /// <summary>
        /// The number in val written the one invariant way ("1,000.50" gives "1000.5"), so equal
        /// numbers compare equal as text; val itself when it is not a number.
        /// </summary>
        public static string GetNormalizedNumericString(string val)
        {
            double d = GetNumeric(val, double.NaN);
            return double.IsNaN(d) ? val : d.ToString("R", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Reads dates as data sources write them: in the given format when there is one, else any
    /// invariant form (ISO 8601 included).
    /// </summary>
    public static class BaseDateFormatter
    {
        private const string NormalizedFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// The date in val, or defaultValue when it is not one.
        /// </summary>
        public static DateTime GetDate(string val, DateTime defaultValue, string dateFormat = null)
        {
            DateTime dt;
            return TryGetDate(val, dateFormat, out dt) ? dt : defaultValue;
        }

        /// <summary>
        /// The date in val written as yyyy-MM-dd HH:mm:ss, so dates sort and compare as text; val
        /// itself when it is not a date.
        /// </summary>
        public static string GetNormalizedDate(string val, string dateFormat = null)
        {
            DateTime dt;
            return TryGetDate(val, dateFormat, out dt) ? dt.ToString(NormalizedFormat, CultureInfo.InvariantCulture) : val;
        }

        private static bool TryGetDate(string val, string dateFormat, out DateTime dt)
        {
            dt = default(DateTime);
            if (string.IsNullOrWhiteSpace(val))
                return false;
            val = val.Trim();
            if (!string.IsNullOrEmpty(dateFormat) &&
                DateTime.TryParseExact(val, dateFormat, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out dt))
                return true;
            return DateTime.TryParse(val, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out dt);
        }
    }
}
