using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Synotec.Common
{
    public static class RowFormulaEval
    {
        /// <summary>
        /// True when the row's value in the filter's column passes the filter (FilterType, with
        /// DataValue or DataValues). Values that both read as numbers compare as numbers, others as
        /// text ignoring case.
        /// </summary>
        public static bool Eval(this RowFormula filter, RowData row)
        {
            var cell = filter.Header >= 0 && filter.Header < row.Data.Count ? row.Data[filter.Header] ?? "" : "";
            var value = filter.DataValue ?? "";
            var values = filter.DataValues ?? new System.Collections.Generic.List<string> { value };
            switch (filter.FilterType)
            {
                case RowFilterType.NOT_EQUALS: return Compare(cell, value) != 0;
                case RowFilterType.LESS_THAN: return Compare(cell, value) < 0;
                case RowFilterType.LESS_THEN_EQUAL: return Compare(cell, value) <= 0;
                case RowFilterType.GREATER_THAN: return Compare(cell, value) > 0;
                case RowFilterType.GREATER_THAN_EQUAL: return Compare(cell, value) >= 0;
                case RowFilterType.CONTAINS: return cell.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
                case RowFilterType.NOT_CONTAINS: return cell.IndexOf(value, StringComparison.OrdinalIgnoreCase) < 0;
                case RowFilterType.IN: return values.Any(v => Compare(cell, v) == 0);
                case RowFilterType.NOT_IN: return !values.Any(v => Compare(cell, v) == 0);
                case RowFilterType.STARTS_WITH: return cell.StartsWith(value, StringComparison.OrdinalIgnoreCase);
                case RowFilterType.REGEX: return Regex.IsMatch(cell, value);
                default: return Compare(cell, value) == 0;
            }
        }

        private static int Compare(string a, string b)
        {
            double x, y;
            if (double.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out x) && double.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                return x.CompareTo(y);
            return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}
