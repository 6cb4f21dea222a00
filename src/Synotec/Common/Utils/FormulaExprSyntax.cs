using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TorriTia.Core.Model.Condition;

namespace Synotec.Common.Utils
{
    /// <summary>
    /// The placeholder syntax of formulas: {{name}} or {{attribute|name}} for a field, and the
    /// field-variable marker a formula's names are rewritten to before evaluation.
    /// </summary>
    public partial class FormulaExpr
    {
        /// <summary>
        /// Group 2 is the attribute (may be empty), group 3 the field name.
        /// </summary>
        public const string PlaceholderRegexString = @"\{\{((\w*)\|)?([\w.#]+)\}\}";

        /// <summary>
        /// The marker, a space and a name; group 4 is the name.
        /// </summary>
        public const string FieldVarRegexString = @"((\{\{VAR\|)(\s*)([^\s`{}()*+\-/=<>!&|,]+)(\}\})?)";

        protected const string _FieldVarBeginString = "{{VAR|";

        /// <summary>
        /// A quoted nothing: two backticks with only blanks between them.
        /// </summary>
        protected static readonly Regex EmptyP = new Regex(@"^`\s*`$");

        /// <summary>
        /// Formulas nested in this one (one per argument of a function that builds them).
        /// </summary>
        public List<RowFormula> Children { get; } = new List<RowFormula>();

        public List<HeaderConfig> Headers { get; set; }

        public FormulaExpr(string formula, FormulaPlaceholderType fpType, List<HeaderConfig> headers = null)
        {
            this.Formula = formula;
            this.Headers = headers;
        }
    }

    /// <summary>
    /// The local names a formula can use for the row being worked on (this, target) and how a
    /// name is written for the evaluator: backtick-quoted.
    /// </summary>
    public static class DimensionsLogic
    {
        public static readonly Dictionary<string, string> DimensionLocals = new Dictionary<string, string>
        {
            { FormulaUtils.THIS, FormulaUtils.THIS },
            { FormulaUtils.TARGET, FormulaUtils.TARGET },
            { FormulaUtils.PARAM, FormulaUtils.PARAM }
        };

        /// <summary>
        /// A dimension call, such as SAR.MO-X(`#_dimension`); group 3 is its argument.
        /// </summary>
        public const string DimensionLocalRegexString = @"([A-Z]+\.[A-Z\-]+\()`?([#_]*)([\w]+)`?\)";

        /// <summary>
        /// The name as the form spells it when a field of that name exists ignoring case.
        /// </summary>
        public static string CheckCaseForFieldName(EvaluationContext ec, string name)
        {
            if (ec != null && ec.MainInstance != null)
            {
                string found = FindName(ec.MainInstance.Root, name);
                if (found != null)
                    return found;
            }
            return name;
        }

        private static string FindName(TorriTia.Core.Model.Instance.TreeElement node, string name)
        {
            if (node == null)
                return null;
            if (node.Name != null && string.Equals(node.Name, name, StringComparison.OrdinalIgnoreCase))
                return node.Name;
            for (int i = 0; i < node.GetNumChildren(); i++)
            {
                string f = FindName(node.GetChildAt(i), name);
                if (f != null)
                    return f;
            }
            return null;
        }

        public static string BeginDimensionString(string name)
        {
            return "`" + name + "`";
        }

        public static string BeginDimensionString(string name, FormulaPlaceholderType forType)
        {
            return BeginDimensionString(name);
        }
    }
}
