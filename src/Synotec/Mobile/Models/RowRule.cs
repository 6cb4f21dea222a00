using System.Collections.Generic;
using System.Text.RegularExpressions;
using Synotec.Common;
using TorriTia.Core.Model.Condition;

namespace Synotec.Mobile.Models
{
    /// <summary>
    /// Reads the rules of a data source's columns.
    /// </summary>
    public static class Parser
    {
        public static RowRule Parse(string rule)
        {
            return new RowRule(rule);
        }
    }

    /// <summary>
    /// A display formula over a row: a backtick-quoted operand that names a column of the data
    /// source (context property "headers") stands for the row's value in that column.
    /// </summary>
    public class RowRule
    {
        public const string HeadersProperty = "headers";

        private readonly string _rule;

        public RowRule(string rule)
        {
            _rule = rule;
        }

        /// <summary>
        /// A bool for a true/false result, else the result text.
        /// </summary>
        public object Eval(EvaluationContext context, RowData row)
        {
            var names = context.getProperty(HeadersProperty) as List<string> ?? new List<string>();
            var formula = Regex.Replace(_rule ?? "", "`([^`]*)`", m =>
            {
                var col = names.IndexOf(m.Groups[1].Value);
                return col >= 0 && col < row.Data.Count ? "`" + row.Data[col] + "`" : m.Value;
            });
            var result = context.Evaluator.EvalString(formula);
            bool b;
            return bool.TryParse(result, out b) ? (object)b : result;
        }
    }
}
