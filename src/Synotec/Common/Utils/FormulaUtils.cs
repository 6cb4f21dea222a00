/*
 * Expands formula text holding {{name}} data placeholders (optionally {{prefix|name}}) and
 * {{(xpath)}} eval blocks. EvalText runs three steps in a fixed order: it first substitutes
 * table-row values, then replaces each eval block with its XPath result, and finally resolves the
 * remaining names against the main form instance. Parsed XPath trees for EvalExpression are kept
 * in a static dictionary shared by every caller. Other helpers list the names, columns, node-set
 * paths and ds- function arguments in an expression. They also convert between "name:col"
 * placeholders and the digit-plus-"zz" internal name form.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TorriTia.Core;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Condition;
using TorriTia.Core.Model.Data;
using TorriTia.Core.Model.Instance;
using TorriTia.Xpath;
using TorriTia.Xpath.Expr;
namespace Synotec.Common.Utils
{
    public static class FormulaUtils
    {
        /// <summary>
        /// Turns \uXXXX escapes in a result into their characters.
        /// </summary>
        private static string DecodeUnicode(string text)
        {
            return text == null || !text.Contains("\\u") ? text
                : Regex.Replace(text, @"\\u([0-9a-fA-F]{4})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
        }

        internal const string OPENTAG = "{{";
        internal const string CLOSETAG = "}}";
        /// <summary>
        /// EVALSTART is OPENTAG plus "(", which is why DataNameRegex must exclude matches that
        /// begin with a parenthesis.
        /// </summary>
        internal const string EVALSTART = "{{(";
        internal const string EVALEND = ")}}";
        /// <summary>
        /// The greedy .+ spans from the first "{{" to the last "}}". For "{{a}} and {{b}}" it gives
        /// one match capturing "a}} and {{b".
        /// </summary>
        internal static readonly Regex GreedyDataNameRegex = new Regex(@"\{\{(.+)\}\}");
        /// <summary>
        /// The lookahead skips eval blocks. Group 1 is an optional prefix ending in "|", and group
        /// 2 is the name; neither part may contain braces, parentheses or "|". For "{{this|qty}}",
        /// group 1 is "this|" and group 2 is "qty".
        /// </summary>
        internal static readonly Regex DataNameRegex = new Regex(@"\{\{(?!\()([^{}()|]+\|)?([^{}()|]+)\}\}");
        /// <summary>
        /// The lazy match with Singleline lets a block span lines and keeps "{{(a)}} {{(b)}}" as
        /// two matches. Group 1 is the inner expression.
        /// </summary>
        internal static readonly Regex EvalRegex = new Regex(@"\{\{\((.*?)\)\}\}", RegexOptions.Singleline);

        public static Regex DigitPrefixRegex = new Regex(@"^\d");
        public static Regex ColIndexRegex = new Regex(@":(\d+)$");
        /// <summary>
        /// For "{{price:3}}", group 1 is "price" and group 2 is "3". The name cannot itself contain
        /// a colon.
        /// </summary>
        public static Regex DataNameColIndexRegex = new Regex(@"\{\{([^{}():|]+):(\d+)\}\}");
        /// <summary>
        /// THIS and TARGET are const, so using them above their declarations is fine. A static
        /// readonly field would still be null at this point.
        /// </summary>
        public static Regex RegexThis = new Regex(@"\{\{" + THIS + @"\|([^{}]+)\}\}");
        public static Regex RegexTarget = new Regex(@"\{\{" + TARGET + @"\|([^{}]+)\}\}");
        public static Regex RegexThisDollar = new Regex(@"\$" + THIS + @"\.([\w]+)");

        public const string QUOTEFMT = "'{0}'";
        public const string DTIMEFMT = "DATE('{0}')";
        public const string THIS = "this";
        public const string TARGET = "target";
        public const string PARAM = "param";
        /// <summary>
        /// The same five names are repeated in InnerArgFuncNameRegex and DSFuncFormulaRegex, so a
        /// change must be made in all three.
        /// </summary>
        public static readonly List<string> InnerArgFuncNames = new List<string> { "ds-sum", "ds-count", "ds-avg", "ds-min", "ds-max" };
        internal static readonly Regex InnerArgFuncNameRegex = new Regex(@"\b(ds-sum|ds-count|ds-avg|ds-min|ds-max)\(");
        /// <summary>
        /// Captures only a single-quoted first argument, so "ds-sum('orders', x)" yields "orders".
        /// </summary>
        internal static readonly Regex DSFuncFormulaRegex = new Regex(@"\b(ds-sum|ds-count|ds-avg|ds-min|ds-max)\(\s*'([^']+)'");
        /// <summary>
        /// Keyed by the exact expression text. The shown code only adds entries and never removes
        /// them.
        /// </summary>
        private static Dictionary<string, XPathExpression> ExpressionCache = new Dictionary<string, XPathExpression>();
        public static string EvalExpression(
            this EvaluationContext context,
            string expr,
            bool decodeUnicode = true,
            bool noCache = false,
            FormInstance model = null)
        {
            // Empty or whitespace-only expressions return "" without parsing.
            if (string.IsNullOrWhiteSpace(expr))
            {
                return "";
            }
            XPathExpression parsed;
            // With noCache set, the expression is parsed again and the result is not stored.
            // Without it, the first parse of a given text is reused.
            if (noCache || !ExpressionCache.TryGetValue(expr, out parsed))
            {
                parsed = XPathParseTool.ParseXPath(expr);
                if (!noCache)
                {
                    ExpressionCache[expr] = parsed;
                }
            }
            // The instance used is the explicit model, else the context's main instance, else a
            // new empty FormInstance.
            string result = XPathExpression.ToStr(parsed.Eval(model ?? context.MainInstance ?? new FormInstance(), context));
            return decodeUnicode ? DecodeUnicode(result) : result;
        }

        /// <summary>
        /// A missing condition counts as true. Each call parses afresh, without the cache. With
        /// failSilent, any exception from parsing or evaluating yields false; otherwise the bare
        /// throw rethrows it with its original stack.
        /// </summary>
        public static bool EvalExpressionBool(
            this EvaluationContext context,
            string expr,
            bool failSilent = false,
            FormInstance model = null)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(expr))
                {
                    return true;
                }
                return XPathExpression.ToBool(XPathParseTool.ParseXPath(expr).Eval(model ?? context.MainInstance ?? new FormInstance(), context));
            }
            catch (Exception)
            {
                if (failSilent)
                {
                    return false;
                }
                throw;
            }
        }

        /// <summary>
        /// This overload and the next rebase the form's context at treeRef and pass
        /// form.MainInstance as the model.
        /// </summary>
        public static string EvalExpression(
            this FormDef form,
            string expr,
            TreeReference treeRef,
            bool decodeUnicode = true,
            bool noCache = false)
        {
            return form.EvaluationContext.Rebase(treeRef).EvalExpression(expr, decodeUnicode, noCache, form.MainInstance);
        }

        public static bool EvalExpressionBool(
            this FormDef form,
            string expr,
            TreeReference treeRef,
            bool failSilent = false)
        {
            return form.EvaluationContext.Rebase(treeRef).EvalExpressionBool(expr, failSilent, form.MainInstance);
        }

        public static string EvalText(
            this FormDef form,
            string text,
            TreeReference treeRef,
            FormIndex formIndex = null,
            bool decodeUnicode = false)
        {
            // An explicit treeRef wins; otherwise the form index's reference is used, and null if
            // both are absent.
            TreeReference at = treeRef ?? (formIndex != null ? formIndex.Reference : null);
            return form.EvaluationContext.Rebase(at).EvalText(text, null, null, decodeUnicode, form, formIndex);
        }

        public static string EvalText(
            this EvaluationContext ec,
            string text,
            RowData row = null,
            List<HeaderConfig> headers = null,
            bool decodeUnicode = false,
            FormDef formDef = null,
            FormIndex formIndex = null)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            // Row values go in first and raw (forEval false), so eval blocks in the next step see
            // the substituted text. When headers is null, ReplaceWithRowValues leaves the text
            // unchanged.
            string withRow = row != null ? ReplaceWithRowValues(text, row, headers, default(FormulaPlaceholderType), false) : text;
            string evaluated = ec.ReplaceEvals(withRow, decodeUnicode, false, formDef != null ? formDef.MainInstance : null);
            return DataNameRegex.Replace(evaluated, m =>
            {
                // Resolves names against ec.MainInstance only and ignores the prefix group. A
                // missing node or empty value becomes "".
                TreeElement node = ec.MainInstance == null ? null : ec.MainInstance.AnswerOfId(m.Groups[2].Value.Trim(), null, null);
                return node == null || node.GetValue() == null ? "" : XPathExpression.ToStr(XPathExpression.AnswerToValue(node.GetValue()));
            });
        }

        public static bool ContainsInnerArgFuncNames(string val)
        {
            // This is a plain substring test, so it also matches "xds-sum(", which the \b-anchored
            // regexes would not.
            return val != null && InnerArgFuncNames.Exists(f => val.Contains(f + "("));
        }

        /// <summary>
        /// For Number and Duration, empty becomes "0" and other values go in bare. DateTime gives
        /// "DATE('v')", and every other type is quoted, so "abc" becomes "'abc'" and null becomes
        /// "''".
        /// </summary>
        public static string GetReplacementForEval(string val, ItemDataType type = ItemDataType.String)
        {
            switch (type)
            {
                case ItemDataType.Number:
                case ItemDataType.Duration:
                    return string.IsNullOrEmpty(val) ? "0" : val;
                case ItemDataType.DateTime:
                    return string.Format(DTIMEFMT, val);
                default:
                    return string.Format(QUOTEFMT, val ?? "");
            }
        }

        /// <summary>
        /// Row variables are included (ignoreRowVars false). Each name maps to its first header
        /// with that Name and is listed once, in order of first use. With headers [a,b,c],
        /// "{{c}}+{{a}}+{{c}}" gives [2,0].
        /// </summary>
        public static List<int> GetColumnBinds(string expr, FormulaPlaceholderType forType,
            List<HeaderConfig> headers)
        {
            List<int> cols = new List<int>();
            if (expr == null || headers == null)
            {
                return cols;
            }
            foreach (string name in GetDataNamesInExpr(expr, false))
            {
                int idx = headers.FindIndex(h => h.Name == name);
                if (idx >= 0 && !cols.Contains(idx))
                {
                    cols.Add(idx);
                }
            }
            return cols;
        }

        /// <summary>
        /// Collects absolute paths with at least two segments that are not preceded by a word
        /// character or a quote. For example, "count(/data/items)" gives "/data/items", while "/x"
        /// alone does not match. Duplicates are dropped.
        /// </summary>
        public static List<string> GetNodeSetsInExpr(string expr)
        {
            List<string> nodesets = new List<string>();
            if (expr == null)
            {
                return nodesets;
            }
            foreach (Match m in XPathNodeSetRegex.Matches(expr))
            {
                if (!nodesets.Contains(m.Groups[1].Value))
                {
                    nodesets.Add(m.Groups[1].Value);
                }
            }
            return nodesets;
        }

        public static List<string> GetDataNamesInExpr(string expr, bool ignoreRowVars = true)
        {
            List<string> names = new List<string>();
            if (expr == null)
            {
                return names;
            }
            foreach (Match m in DataNameRegex.Matches(expr))
            {
                string name = m.Groups[2].Value.Trim();
                // Only the bare name is tested. "{{this|qty}}" yields "qty", and any name starting
                // with "item", such as "itemCount", is skipped.
                if (ignoreRowVars && (name == THIS || name == TARGET || name.StartsWith("item")))
                {
                    continue;
                }
                if (!names.Contains(name))
                {
                    names.Add(name);
                }
            }
            return names;
        }

        public static bool ContainsPlaceholders(string text)
        {
            return text != null && (DataNameRegex.IsMatch(text) || EvalRegex.IsMatch(text));
        }

        public static string ReplaceWithRowValues(
            string expr,
            RowData row,
            List<HeaderConfig> headers,
            FormulaPlaceholderType forType,
            bool forEval)
        {
            if (expr == null || row == null || headers == null)
            {
                return expr;
            }
            // A name with no header, or with an index past the row's data, keeps its placeholder
            // so that a later step can resolve it. With forEval, a Number column holding ""
            // becomes "0".
            return DataNameRegex.Replace(expr, m =>
            {
                string name = m.Groups[2].Value.Trim();
                int idx = headers.FindIndex(h => h.Name == name);
                if (idx < 0 || row.Data == null || idx >= row.Data.Count)
                {
                    return m.Value;
                }
                string val = row.Data[idx];
                return forEval ? GetReplacementForEval(val, headers[idx].DataType) : val;
            });
        }

        public static string ReplaceDataNames(this FormDef form, string expr, FormIndex relativeToIndex, bool forEval = false)
        {
            if (expr == null)
            {
                return null;
            }
            TreeReference at = relativeToIndex != null ? relativeToIndex.Reference : null;
            return DataNameRegex.Replace(expr, m =>
            {
                // The lookup passes null rather than the computed reference. A missing node
                // becomes "''" for evaluation and "" otherwise.
                TreeElement node = form.MainInstance.AnswerOfId(m.Groups[2].Value.Trim(), null, null);
                if (node == null)
                {
                    return forEval ? "''" : "";
                }
                string val = node.GetValue() == null ? "" : XPathExpression.ToStr(XPathExpression.AnswerToValue(node.GetValue()));
                string unused;
                // A null answer is formatted as String, so it yields "''".
                return forEval ? GetReplacementForEval(val, node.GetValue() == null ? ItemDataType.String : node.GetValue().GetItemDataType(out unused)) : val;
            });
        }

        public static string ReplaceEvals(this EvaluationContext ec, string text, bool decodeUnicode = true, bool noCache = false, FormInstance model = null)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            // Each eval block is replaced by its result. Exceptions from EvalExpression propagate
            // to the caller.
            return EvalRegex.Replace(text, m => ec.EvalExpression(m.Groups[1].Value, decodeUnicode, noCache, model));
        }

        public static string ExtractDataName(string pholder)
        {
            if (pholder == null)
            {
                return null;
            }
            Match m = DataNameRegex.Match(pholder);
            // "{{this|qty}}" gives "qty"; text that holds no placeholder is returned trimmed.
            return m.Success ? m.Groups[2].Value.Trim() : pholder.Trim();
        }


        public static List<string> ExtractDSFunctionInnerArgExternalIds(string expr)
        {
            List<string> ids = new List<string>();
            if (expr == null)
            {
                return ids;
            }
            // Unlike the other collectors, this keeps duplicates, in order of appearance.
            foreach (Match m in DSFuncFormulaRegex.Matches(expr))
            {
                ids.Add(m.Groups[2].Value);
            }
            return ids;
        }

        public static string EnsureDataName(string dataname)
        {
            if (dataname == null)
            {
                return null;
            }
            // Only the start is checked, so "{{x" is returned unchanged.
            return dataname.StartsWith(OPENTAG) ? dataname : OPENTAG + dataname + CLOSETAG;
        }

        public static string ReplaceDataNameColumnWithInternalSuffix(this string val)
        {
            if (val == null)
            {
                return null;
            }
            // "{{price:3}}" becomes "{{price3zz}}". int.Parse throws on an index beyond the int
            // range.
            return DataNameColIndexRegex.Replace(val, m => OPENTAG + ToInternalDataName(m.Groups[1].Value, int.Parse(m.Groups[2].Value)) + CLOSETAG);
        }

        public static string InterpolateWithTerms(string input, string termsString)
        {
            if (input == null || string.IsNullOrEmpty(termsString))
            {
                return input;
            }
            string[] terms = termsString.Split(',');
            // With terms "a, b", "{0} of {1}" becomes "a of b". Indexes past the term list keep
            // their "{n}".
            return Regex.Replace(input, @"\{(\d+)\}", m =>
            {
                int i = int.Parse(m.Groups[1].Value);
                return i < terms.Length ? terms[i].Trim() : m.Value;
            });
        }

        internal const string INTERNALSUFFIX = "zz";
        /// <summary>
        /// Matches trailing digits followed by "zz", so "price3zz" counts as internal.
        /// </summary>
        internal static readonly Regex InternalSuffixRegex = new Regex(@"\d+" + INTERNALSUFFIX + "$");
        internal static readonly Regex RegexThisReplaced = null;
        public static string ToInternalDataName(string fieldName, int colIndex)
        {
            return fieldName + colIndex + INTERNALSUFFIX;
        }

        public static ItemDataType GetItemDataType(this IAnswerData answer, out string val)
        {
            // val is the answer's string form, or null when answer is null. Integer and decimal
            // answers map to Number, time answers to DateTime, geo points to GeoCoordinate and
            // everything else to String.
            val = answer == null ? null : XPathExpression.ToStr(XPathExpression.AnswerToValue(answer));
            if (answer is IntegerData || answer is DecimalData)
            {
                return ItemDataType.Number;
            }
            if (answer is TimeData)
            {
                return ItemDataType.DateTime;
            }
            if (answer is GeoPointData)
            {
                return ItemDataType.GeoCoordinate;
            }
            return ItemDataType.String;
        }

        public static bool IsInternal(string dataName)
        {
            return dataName != null && InternalSuffixRegex.IsMatch(dataName);
        }

        public static string RemoveInternal(string dataName)
        {
            // \d+ strips every trailing digit, so ToInternalDataName("q1", 2) gives "q12zz", which
            // this turns into "q".
            return IsInternal(dataName) ? InternalSuffixRegex.Replace(dataName, "") : dataName;
        }

        internal static readonly Regex XPathNodeSetRegex = new Regex(@"(?<![\w'""])(/[\w.-]+(?:/[\w.-]+)+)");
        public static Regex GetRegexForPlaceholderType(FormulaPlaceholderType forType)
        {
            // None and DataName both fall to the default DataNameRegex. Data maps to the greedy
            // pattern.
            switch (forType)
            {
                case FormulaPlaceholderType.NodeSet:
                    return XPathNodeSetRegex;
                case FormulaPlaceholderType.Col:
                    return DataNameColIndexRegex;
                case FormulaPlaceholderType.Data:
                    return GreedyDataNameRegex;
                case FormulaPlaceholderType.Eval:
                    return EvalRegex;
                default:
                    return DataNameRegex;
            }
        }
    }

    /// <summary>
    /// None is the default value, which EvalText passes to ReplaceWithRowValues.
    /// </summary>
    public enum FormulaPlaceholderType
    {
        None,
        NodeSet,
        DataName,
        Col,
        Data,
        Eval
    }
}
