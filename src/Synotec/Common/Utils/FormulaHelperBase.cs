/*
 * Expands template text against a list of form answers, handling repeat blocks, value
 * placeholders, hide-if sections and eval expressions. Derived classes supply FormAnswers and the
 * date formatter. ReplaceAllPlaceholders runs ReplaceRepeats and then ReplaceDataNames. Both route
 * through ParameteriseAllPlaceholders, which resolves each placeholder against the parent answer
 * or FormAnswers and passes unresolved ones to a callback. EvalExpression substitutes backticked
 * values and sends formula-like strings to EvalCtxt's evaluator. ReplaceHideIfStartEnd uses that
 * result to keep or drop HIDEIFSTART…HIDEIFEND sections, and BuiltIns supplies values for built-in
 * placeholder names.
 */
using TorriTia.Core.Model.Condition;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;

namespace Synotec.Common.Utils
{
    public abstract partial class FormulaHelperBase<TAnswer> where TAnswer : FormAnswerBase<TAnswer>
    {
        protected abstract List<TAnswer> FormAnswers { get; }
        protected abstract IDateTimeFormatter DateTimeFormatter { get; }

        protected int CurrentItemNo { get; set; }
        public EvaluationContext EvalCtxt { get; set; }

        /// <summary>
        /// This maps built-in names to value factories. GetTextForBuiltin returns "" for a missing
        /// name, a null factory or a null value.
        /// </summary>
        public Dictionary<string, Func<object>> BuiltIns = new Dictionary<string, Func<object>>();

        protected bool HasFormAnswers
        {
            // When this is false, ParameteriseAllPlaceholders resolves every placeholder from the
            // parent answer alone.
            get { return this.FormAnswers != null && this.FormAnswers.Count > 0; }
        }

        /// <summary>
        /// These constants are only opening prefixes. The condition and the closing ")}}" are left
        /// for the caller to append.
        /// </summary>
        public const string HIDEROWIF = "{{!HIDEROWIF(";
        public const string HIDEIFSTART = "{{!HIDEIFSTART(";
        public const string REPEATROWHIDEIF = "{{!REPEATIFROWHIDE(";
        public const string REPEATHIDESTARTIF = "{{!REPEATHIDESTARTIF(";
        public const string REPEATEND = "{{!REPEATEND}}";
        public const string HIDEIFEND = "{{!HIDEIFEND}}";
        /// <summary>
        /// The doubled braces are string.Format escapes, so Format(IMAGE, a, b, c, d) yields
        /// "{{!IMAGE|a|b|c|d}}".
        /// </summary>
        public const string IMAGE = "{{{{!IMAGE|{0}|{1}|{2}|{3}}}}}";
        /// <summary>
        /// Format this with an expression, a minimum and a maximum. For example, x, 2 and 5 yield
        /// REGEX(x, "^.{2,5}$"), which requires a length between 2 and 5 characters.
        /// </summary>
        public const string RestrictLengthRegex = "REGEX({0}, \"^.{{{1},{2}}}$\")";

        /// <summary>
        /// This variant captures the condition without its surrounding braces, unlike
        /// HideRowIfRegex, which captures everything inside the parentheses.
        /// </summary>
        public static readonly Regex HideRowIfWithBracketsRegex = new Regex(@"\{\{!HIDEROWIF\(\{(.*?)\}\)\}\}",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant
        );
        public static readonly Regex HideRowIfRegex = new Regex(@"\{\{!HIDEROWIF\((.*?)\)\}\}",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant
        );
        public static readonly Regex RepeatHideRowIfRegex = new Regex(@"\{\{!REPEATIFROWHIDE\((.*?)v(.*?)([\s\s]*?\{(.*?)\})\)\}\}",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant
        );

        public static readonly Regex HideIfStartWithBracketsRegex = new Regex(@"\{\{!HIDEIFSTART\(\{(.*?)\}\)\}\}",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant
        );
        public static readonly Regex HideIfStartRegex = new Regex(@"\{\{!HIDEIFSTART\((.*?)\)\}\}",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant
        );
        public static readonly Regex HideIfEndRegex = new Regex(@"\{{2}!HIDEIFEND\}{2}",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant
        );
        /// <summary>
        /// The lazy body ends at the first following HIDEIFEND, so an outer start is paired with an
        /// inner block's end rather than its own.
        /// </summary>
        public static readonly Regex HideIfStartEndRegex = new Regex(@"\{\{!HIDEIFSTART\((.*?)\)\}\}([\s\S]*?)\{\{!HIDEIFEND\}\}",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant
        );
        public static readonly Regex RepeatHideIfStartRegex = new Regex(@"\{\{!REPEATHIDESTARTIF\((.*?)\)\}\}",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant
        );

        public static readonly Regex RepeatStartRegex = new Regex(@"\{\{!REPEATSTART\}\}",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant
        );

        public static readonly Regex RepeatEndRegex = new Regex(@"\{\{!REPEATEND\}\}",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant
        );
        public static readonly Regex RepeatRowRegex = new Regex(@"\{\{!REPEATIFROW\(((.*?)v(.*?))\)\}\}",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant
        );
        /// <summary>
        /// Group 1 is the repeat body. Singleline and [\s\S] let the body span lines.
        /// </summary>
        public static readonly Regex RepeatRegex = new Regex(@"\{\{!REPEAT\}\}([\s\S]*?)\{\{!REPEATEND\}\}",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.CultureInvariant
        );
        /// <summary>
        /// ReplaceRepeats deletes these {{!}}…{{!!}} sections with their content before any repeat
        /// is expanded.
        /// </summary>
        public static readonly Regex HideRepeatPlaceholder = new Regex(@"\{\{!\}\}([\s\S]*?)\{\{!!\}\}",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.CultureInvariant
        );
        public static readonly Regex ExcelImageRegex = new Regex(@"\$\<((ABCDE(.*?))(=|กย))(.*?)\>",
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.CultureInvariant
        );
        #region Functions
        public string ReplaceAllPlaceholders(string text, TAnswer parent, bool replaceWithAnswerText = false)
        {
            // First find repeat blocks and replace with values and dependant placeholders
            text = ReplaceRepeats(text);

            // Then find placeholders and replace with values
            return ReplaceDataNames(text, parent, replaceWithAnswerText);
        }

        public string ReplaceRepeats(string body, bool replaceWithAnswerText = false, char removeTrailing = '\0')
        {
            // HIDEREPEAT
            body = HideRepeatPlaceholder.Replace(body, (match) => "");

            // Each {{!REPEAT}}…{{!REPEATEND}} block is replaced by its parameterised body, without
            // a parent answer or repeat index.
            return RepeatRegex.Replace(body, (match) =>
            {
                var bodytext = match.Groups[1].ToString();

                return ParameteriseAllPlaceholders(bodytext, (prefix, infix, suffix) => {
                    // With an empty suffix, the trimmed infix is appended to "item" inside a
                    // {prefix|…} placeholder, except that exactly "SETFIELD(`" is emitted bare.
                    // Otherwise the suffix becomes the item name and infix and suffix follow. The
                    // doubled braces produce literal {pre} and {post} markers.
                    var res = suffix == "" ? (infix != "SETFIELD(`" 
                        ? $"{{pre}}{{{prefix}|item{infix.Trim().Trim('`')}}}{suffix}{{post}}"
                        : $"{{pre}}{infix.Trim().Trim('`')}{suffix}{{post}}")
                    : $"{{pre}}{{{prefix}|item{suffix.Trim().Trim('`')}}}{infix}{suffix}{{post}}";
                    return res.Trim();
                }, null, -1, replaceWithAnswerText, removeTrailing);
            });
        }
        public string ReplaceHideIfStartEnd(string expr, TAnswer parent)
        {
            // Group 1 is the condition and group 2 the enclosed content. The content is kept only
            // when the condition evaluates to true, and an empty condition counts as true.
            return HideIfStartEndRegex.Replace(expr, (match) =>
            {
                // Evaluate expression to get result of expression
                var cond = match.Groups[1].ToString();

                // Get value
                var res = EvalExpressionBool(cond, parent);

                // If true get contents of replacement
                return res == true ? match.Groups[2].ToString() : "";
            });
        }
        public string ReplaceDataNames(string expr, TAnswer parent, bool replaceWithAnswerText = false, bool forEval = false)
        {
            return ParameteriseAllPlaceholders(expr, (prefix, infix, suffix) => {
                // If-Name-Exists in form and find in existing set of AnswerValues
                var fname = suffix + infix;
                // Here fname is suffix followed by infix. An empty fname skips the answer lookup
                // and goes straight to the built-in fallback.
                if (!string.IsNullOrEmpty(fname))
                {
                    // The parent answer wins over a same-named entry in FormAnswers.
                    var a = parent != null && parent.Name == fname
                        ? parent
                        : FormAnswers.FirstOrDefault(f => f.Name == fname);
                    if (a != null)
                    {
                        if (forEval)
                        {
                            // Because fname.Replace(fname, x) returns x for any non-empty fname,
                            // an eval returns the value in backticks, or "" when the value is
                            // null.
                            if (a.Value == null)
                                return fname.Replace(fname, "");
                            else
                                return fname.Replace(fname, $"`{a.Value.ToString()}`");
                        }
                        else
                        {
                            // GetAnswerText may return null for an irrelevant answer, and that
                            // null is returned as is.
                            return fname.Replace(fname, a.GetAnswerText(this.DateTimeFormatter));
                        }
                    }
                }

                var s = $"{{{prefix}|{infix}}}{suffix}";
                // This also reduces to the replacement itself: a known built-in's text, or
                // otherwise "" (or a quoted empty string in eval mode, so the expression still has
                // an operand).
                return s.Replace(s, BuiltIns.Keys.Contains(infix)
                    ? this.GetTextForBuiltin(infix, prefix.Contains("localised"))
                    : (forEval ? "\"\"" : ""));
            }, parent, -1, replaceWithAnswerText);
        }
        public string ReplaceEvals(string text, TAnswer parent)
        {
            // Text without "{eval|" is returned unchanged and skips the regex.
            if (!string.IsNullOrWhiteSpace(text) && text.Contains("{eval|"))
            {
                // SE
                return Regex.Replace(text, @"\{(.*?)eval(.*?)\|(.*?)\}", (match) =>
                {
                    // Check if there is a prefix text to return
                    var pretext = match.Groups[1].ToString();
                    // When the text before "eval" contains "pretext|true", that whole prefix is
                    // kept, followed by a space and the result. Otherwise only the result replaces
                    // the span.
                    var issub = pretext.Contains("pretext|true");

                    // Evaluate expression to get result of expression
                    var cond = match.Groups[3].ToString();
                    var a = EvalExpression(cond, parent);
                    return issub ? $"{pretext} {a}" : a;
                });
            }
            else
            {
                return text;
            }
        }
        public string GetTextForBuiltin(string builtInName, bool useProviderDateFormat = true)
        {
            Func<object> getValue;
            if (builtInName == null || this.BuiltIns == null || !this.BuiltIns.TryGetValue(builtInName, out getValue) || getValue == null)
            {
                return "";
            }
            var value = getValue();
            return value == null ? "" : value.ToString();
        }

        /// <summary>
        /// Evaluates an expression, but `parent` `value` expressions are evaluated in the context
        /// of the supplied answer, which can be `parent` to allow evaluating things such as parent.Value != null,
        /// which cannot be done with the FormulaExpr class, but which is useful for field validation expressions
        /// </summary>
        public string EvalExpression(string expr, TAnswer parent)
        {
            // Known answers become their backticked values, and unknown names become "\"\"".
            // Answer values are inserted as raw text rather than quote-escaped.
            var expr2 = ReplaceDataNames(expr, parent, true, true);
            
            // if it is a formula, a=equals b ==, a&b and, a|b or
            if (IsValidFormula(expr2))
            {
                return this.EvalCtxt?.Evaluator.EvalString(expr2);
            }
            return expr2;
        }

        public static bool IsValidFormula(string expr)
        {
            return OperatorsRegex.IsMatch(expr);
        }
        public static bool ContainsPlaceholders(string text)
        {
            return Regex.IsMatch(text, @"(=|กย)=OE([a-zA-Z]*)OA");
        }
        public static bool ContainsBuiltIn<TEnum>(string text, TEnum[] searchIn = null)
        {
            // A null searchIn means every value of TEnum is checked.
            var s = searchIn ?? ((TEnum[])Enum.GetValues(typeof(TEnum)));
            return s.Any(b =>
            {
                // Each TEnum value is mapped to a BuiltInType through its hash code.
                var type = (BuiltInType)b.GetHashCode();
                var texts = type.GetTextBittedList();
                // An entry counts when the text contains its part before ':', and either the type
                // is Unknown or the full entry is absent. For example, for entry "X:y", text
                // containing "X" but not "X:y" counts.
                return texts.Any(a => (type == BuiltInType.Unknown || !text.Contains(a)) && text.Contains(a.Split(':')[0]));
            });
        }

        public static bool ContainsBuiltIn(string text)
        {
            return ContainsBuiltIn(text, (BuiltInType[])null);
        }
        #endregion

        #region Helper Methods
        private TAnswer GetTarget(string pattern)
        {
            // For example, with pattern "rowx-2<.name" and store "R#" = 5, target is "row" (the
            // last character of the first segment is dropped). The offset is -2, so the fourth
            // answer named "row" (index 3) is taken and its child "name" returned.
            var parts = pattern.Split(new char[] { '.', '#' });
            var sp0 = parts[0].Split('-');
            string target = sp0[0].Substring(0, sp0[0].Length - 1);

            int no = 0;
            // A non-numeric row number in the store makes the method return null.
            string nb = this.EvalCtxt.Store["R#"].ToString();
            if (int.TryParse(nb, out no))
            {

                var offs = sp0.Length > 1 ? int.Parse(sp0[1].Trim(new char[] { '>', '<' })) : 0;
                if (sp0.Length > 1 && sp0[1].Contains('<')) { offs = offs * -1; }

                var fs = this.FormAnswers.Where(a => a.Name == target).ToList();
                // When fewer same-named answers exist than the computed index needs, the result is
                // null.
                if (fs.Count > (no + offs))
                {
                    var tooset = fs[no + offs];
                    if (parts.Length > 1)
                    {
                        return tooset.Answers.FirstOrDefault(a => a.Name == parts[1]);
                    }
                    else
                    {
                        return tooset;
                    }
                }
            }
            return null;
        }
        public bool EvalExpressionBool(string expr, TAnswer parent)
        {
            if (string.IsNullOrWhiteSpace(expr))
            {
                return true;
            }
            // The evaluated text must parse with bool.Parse ("True" or "False", case-insensitive).
            // Any other text throws FormatException, and null throws ArgumentNullException.
            return bool.Parse(EvalExpression(expr, parent));
        }
        #endregion
        public string ParameteriseAllPlaceholders(string text, GetPlaceHolder getPlaceholder, TAnswer parent = null, int repeatIdx = -1, bool replaceWithAnswerText = false, char removeTrailing = '\0', bool atleastOneRepeat = false)
        {
            // First each {{!REPEATSTART}} becomes the literal "{!REPEATRETURN|ANS}". Then group 3
            // of each placeholder gives the answer name and group 2 the text after the value.
            var primary = Regex.Replace(RepeatStartRegex.Replace(text, (match) => {
                return $"{{!REPEATRETURN|ANS}}";
            }), FormulaExpr.PlaceholderRegexString, (match) => {
                var a = match.Groups[2].ToString();
                var f = match.Groups[3].ToString();

                // This branch covers a placeholder naming the parent, or a helper with no answers.
                // A null parent leaves the name as the quoted literal "`name`".
                if (parent?.Name == f || !this.HasFormAnswers)
                {
                    var fa = parent;
                    if (fa != null)
                    {
                        var val = fa.GetAnswerText(this.DateTimeFormatter);
                        return replaceWithAnswerText ? val : val.QuoteEscapeText();
                    }
                    return $"\"`{f}`\"";
                }
                else
                {
                    var fa = this.FormAnswers.FirstOrDefault(fr => fr.Name == f);

                    if (repeatIdx >= 0)
                    {
                        var repeats = this.FormAnswers.Where(fr => fr.Name == f).ToList();
                        // A repeatIdx beyond the count falls back to the last same-named answer.
                        // For example, index 5 with three answers named q gives the third, and
                        // zero matches give null.
                        fa = repeatIdx < repeats.Count ? repeats[repeatIdx] : repeats.LastOrDefault();
                    }
                    if (fa != null)
                    {
                        // Unless group 2 is "Value", it is appended after the answer text, with a
                        // space only if its last character is a letter. For example, "12" with
                        // "kg" gives "12 kg", and with "%" gives "12%".
                        var val = a.Trim() == "Value"
                            ? fa.GetAnswerText(this.DateTimeFormatter)
                            : $"{fa.GetAnswerText(this.DateTimeFormatter)}{(char.IsLetter(a.Last()) ? " " : "")}{a}";

                        if (val != null && val.Contains("COLOUR(`files`)"))
                            val = val.Replace("COLOUR(`files`)", "");

                        return replaceWithAnswerText ? val : val.QuoteEscapeText();
                    }
                    else if (fa == null && atleastOneRepeat)
                    {
                        return match.Value;
                    }
                    else
                    {
                        // Only an unresolved placeholder with answers present reaches the
                        // callback, called with the name, group 2 and " OA". Otherwise it is
                        // removed.
                        return this.HasFormAnswers ? getPlaceholder(f, a, $" OA") : "";
                    }
                }
            });

            return primary;
        }
        public bool ContainsRepeatFields(string expr)
        {
            // Regex.Split includes captured group text in its output, so names captured by the
            // placeholder pattern appear among the parts. Any part equal to an answer name makes
            // the method return true.
            var parts = Regex.Split(expr, FormulaExpr.PlaceholderRegexString).Where(ep => !string.IsNullOrWhiteSpace(ep)).ToList();
            return parts.Any(p => FormAnswers.Any(f => f.Name == p));
        }
    }
}
