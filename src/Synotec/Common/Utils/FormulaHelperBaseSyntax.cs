using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Synotec.Common.Utils
{
    public abstract partial class FormulaHelperBase<TAnswer> where TAnswer : FormAnswerBase<TAnswer>
    {
        /// <summary>
        /// An operator of the formula language: comparisons, and (&amp;), or (|) and arithmetic.
        /// </summary>
        public static readonly Regex OperatorsRegex = new Regex(@"==|!=|<=|>=|<|>|&|\||\+|\*|/|\s-\s",
            RegexOptions.Compiled | RegexOptions.CultureInvariant);
    }

    /// <summary>
    /// The built-in values a text can name; a value may hold several.
    /// </summary>
    [Flags]
    public enum BuiltInType
    {
        Unknown = 0,
        Date = 1,
        Time = 2,
        User = 4,
        Device = 8
    }

    public static class BuiltInTypeExtensions
    {
        private static readonly Dictionary<BuiltInType, string[]> Texts = new Dictionary<BuiltInType, string[]>
        {
            { BuiltInType.Date, new[] { "{date:long}", "{date:short}" } },
            { BuiltInType.Time, new[] { "{time:long}", "{time:short}" } },
            { BuiltInType.User, new[] { "{user:name}", "{user:email}" } },
            { BuiltInType.Device, new[] { "{device:id}" } }
        };

        /// <summary>
        /// The placeholder texts of each built-in the value holds.
        /// </summary>
        public static List<string> GetTextBittedList(this BuiltInType type)
        {
            List<string> list = new List<string>();
            foreach (KeyValuePair<BuiltInType, string[]> t in Texts)
            {
                if ((type & t.Key) == t.Key)
                    list.AddRange(t.Value);
            }
            return list;
        }
    }

    public static class FormulaTextExtensions
    {
        /// <summary>
        /// The text as one quoted operand of a formula; double quotes inside become single ones.
        /// </summary>
        public static string QuoteEscapeText(this string text)
        {
            return "\"" + (text ?? "").Replace("\"", "'") + "\"";
        }
    }
}
