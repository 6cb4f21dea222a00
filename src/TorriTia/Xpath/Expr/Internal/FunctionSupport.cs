using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Synotec.Common;
using TorriTia.Core.Model.Instance;

namespace TorriTia.Xpath.Expr.Internal
{
    /// <summary>
    /// Names and places of captured files, as jr://file URLs give them.
    /// </summary>
    public static class RosaUtil
    {
        public static string getFileName(long id)
        {
            return id.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The file goes under a folder per day of the time given in seconds since 1970.
        /// </summary>
        public static string buildFilePath(long seconds, string name)
        {
            DateTime t = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds);
            return t.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture) + "/" + name;
        }
    }

    public static class VarReferenceSplitFilter
    {
        /// <summary>
        /// The value split at the delimiter; with a filter, only the parts equal to it.
        /// </summary>
        public static IList HandleEqualityExpression(string value, string delimiter, string filter)
        {
            List<object> parts = new List<object>();
            foreach (string p in (value ?? "").Split(new[] { delimiter }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (filter == null || p == filter)
                    parts.Add(p);
            }
            return parts;
        }
    }

    /// <summary>
    /// The arguments of a data-source aggregate function.
    /// </summary>
    public class ParameterList
    {
        public const string DefaultValueWhenColumnNotFound = "";

        public XPathNodeset NodeSet { get; set; }
        public string FunctionCalled { get; set; }
        public TreeReference TreeReference { get; set; }
        public ItemDataType DataType { get; set; }
        public string FilterExpression { get; set; }
        public string Column { get; set; }
        public string Parameters { get; set; }
        public string ResultType { get; set; }
    }

    public class AggregateFunctionParserFactory
    {
        public AggregateFunctionParser GetAggregateFunctionParser(string functionName)
        {
            return new AggregateFunctionParser(functionName);
        }
    }

    /// <summary>
    /// Sums, averages, counts or finds the least or greatest of the numbers in a node-set,
    /// by the function's name.
    /// </summary>
    public class AggregateFunctionParser
    {
        private readonly string functionName;
        private ParameterList parameters;

        public AggregateFunctionParser(string functionName)
        {
            this.functionName = (functionName ?? "").ToLowerInvariant();
        }

        public AggregateFunctionParser Contract(ParameterList pList)
        {
            parameters = pList;
            return this;
        }

        public object ImplementContract(FormInstance model)
        {
            List<double> values = new List<double>();
            if (parameters.NodeSet != null)
            {
                foreach (object v in parameters.NodeSet.ToArgList())
                {
                    double d = XPathExpression.ToNum(v);
                    if (!double.IsNaN(d)) values.Add(d);
                }
            }
            if (functionName.Contains("count")) return (double)values.Count;
            if (values.Count == 0) return double.NaN;
            if (functionName.Contains("avg") || functionName.Contains("average")) return values.Average();
            if (functionName.Contains("min")) return values.Min();
            if (functionName.Contains("max")) return values.Max();
            return values.Sum();
        }
    }

    public static class QuestionDataContractBase
    {
        /// <summary>
        /// A row's cell by column number, or the default when the row has no such column.
        /// </summary>
        public static object Wrap(RowData row, int colIdx, string defaultValue)
        {
            return row != null && row.Data != null && colIdx >= 0 && colIdx < row.Data.Count ? row.Data[colIdx] : defaultValue;
        }

        /// <summary>
        /// A column named by its number ("2"); other names are not known to a bare row.
        /// </summary>
        public static object Wrap(RowData row, string colName, string defaultValue)
        {
            int idx;
            return int.TryParse(colName, out idx) ? Wrap(row, idx, defaultValue) : defaultValue;
        }
    }
}
