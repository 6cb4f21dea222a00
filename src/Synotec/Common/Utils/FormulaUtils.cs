using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TorriTia.Core;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Condition;
using TorriTia.Core.Model.Data;
using TorriTia.Core.Model.Instance;
using TorriTia.Xpath.Expr;
namespace Synotec.Common.Utils
{
    /// <summary>
    /// Helpers for form formulas and placeholder text. They evaluate expressions, substitute row
    /// and data-name values, and map data names to and from their internal form.
    /// </summary>
    public static class FormulaUtils
    {
        internal const string OPENTAG = "{{";
        internal const string CLOSETAG = "}}";
        /// <summary>
        /// EVALSTART begins with OPENTAG, so a search for OPENTAG also finds every eval
        /// placeholder. Keep the two strings consistent if either changes.
        /// </summary>
        internal const string EVALSTART = "{{(";
        internal const string EVALEND = ")}}";
        internal static readonly Regex GreedyDataNameRegex = null;
        internal static readonly Regex DataNameRegex = null;
        internal static readonly Regex EvalRegex = null;

        public static Regex DigitPrefixRegex = null;
        public static Regex ColIndexRegex = null;
        public static Regex DataNameColIndexRegex = null;
        public static Regex RegexThis = null;
        public static Regex RegexTarget = null;
        public static Regex RegexThisDollar = null;

        /// <summary>
        /// Used as a string.Format pattern to wrap a value as a quoted literal. For example, abc
        /// becomes 'abc'.
        /// </summary>
        public const string QUOTEFMT = "'{0}'";
        /// <summary>
        /// Wraps a value as a DATE call, so abc becomes DATE('abc').
        /// </summary>
        public const string DTIMEFMT = "DATE('{0}')";
        public const string THIS = "this";
        public const string TARGET = "target";
        public const string PARAM = "param";
        public static readonly List<string> InnerArgFuncNames = null;
        internal static readonly Regex InnerArgFuncNameRegex = null;
        internal static readonly Regex DSFuncFormulaRegex = null;
        /// <summary>
        /// A single static cache keyed by the expression text. Every caller shares it for the life
        /// of the process.
        /// </summary>
        private static Dictionary<string, XPathExpression> ExpressionCache = new Dictionary<string, XPathExpression>();
        /// <summary>
        /// decodeUnicode defaults to true here. The EvalText overloads default it to false, so the
        /// same text can come out differently depending on which method is called.
        /// </summary>
        public static string EvalExpression(
            this EvaluationContext context,
            string expr,
            bool decodeUnicode = true,
            bool noCache = false,
            FormInstance model = null)
        {
            return default(string);
        }

        public static bool EvalExpressionBool(
            this EvaluationContext context,
            string expr,
            bool failSilent = false,
            FormInstance model = null)
        {
            return true;
        }

        public static string EvalExpression(
            this FormDef form,
            string expr,
            TreeReference treeRef,
            bool decodeUnicode = true,
            bool noCache = false)
        {
            return default(string);
        }

        public static bool EvalExpressionBool(
            this FormDef form,
            string expr,
            TreeReference treeRef,
            bool failSilent = false)
        {
            return true;
        }

        /// <summary>
        /// decodeUnicode defaults to false, unlike EvalExpression.
        /// </summary>
        public static string EvalText(
            this FormDef form,
            string text,
            TreeReference treeRef,
            FormIndex formIndex = null,
            bool decodeUnicode = false)
        {
            return default(string);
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
            return default(string);
        }

        public static bool ContainsInnerArgFuncNames(string val)
        {
            return true;
        }

        public static string GetReplacementForEval(string val, ItemDataType type = ItemDataType.String)
        {
            return default(string);
        }

        public static List<int> GetColumnBinds(string expr, FormulaPlaceholderType forType,
            List<HeaderConfig> headers)
        {
            return default(List<int>);
        }

        public static List<string> GetNodeSetsInExpr(string expr)
        {
            return default(List<string>);
        }

        public static List<string> GetDataNamesInExpr(string expr, bool ignoreRowVars = true)
        {
            return default(List<string>);
        }

        public static bool ContainsPlaceholders(string text)
        {
            return true;
        }

        public static string ReplaceWithRowValues(
            string expr,
            RowData row,
            List<HeaderConfig> headers,
            FormulaPlaceholderType forType,
            bool forEval)
        {
            return default(string);
        }

        public static string ReplaceDataNames(this FormDef form, string expr, FormIndex relativeToIndex, bool forEval = false)
        {
            return default(string);
        }

        public static string ReplaceEvals(this EvaluationContext ec, string text, bool decodeUnicode = true, bool noCache = false, FormInstance model = null)
        {
            return default(string);
        }

        public static string ExtractDataName(string pholder)
        {
            return default(string);
        }


        public static List<string> ExtractDSFunctionInnerArgExternalIds(string expr)
        {
            return default(List<string>);
        }

        public static string EnsureDataName(string dataname)
        {
            return default(string);
        }

        public static string ReplaceDataNameColumnWithInternalSuffix(this string val)
        {
            return default(string);
        }

        public static string InterpolateWithTerms(string input, string termsString)
        {
            return default(string);
        }

        /// <summary>
        /// This suffix marks internal data names. ToInternalDataName, IsInternal and RemoveInternal
        /// depend on it, so changing it changes the names they produce and recognise.
        /// </summary>
        internal const string INTERNALSUFFIX = "zz";
        internal static readonly Regex InternalSuffixRegex = null;
        internal static readonly Regex RegexThisReplaced = null;
        public static string ToInternalDataName(string fieldName, int colIndex)
        {
            return default(string);
        }

        public static ItemDataType GetItemDataType(this IAnswerData answer, out string val)
        {
            val = null;
            return default(ItemDataType);
        }

        public static bool IsInternal(string dataName)
        {
            return true;
        }

        public static string RemoveInternal(string dataName)
        {
            return default(string);
        }

        internal static readonly Regex XPathNodeSetRegex = null;
        public static Regex GetRegexForPlaceholderType(FormulaPlaceholderType forType)
        {
            return default(Regex);
        }
    }
}
