/*
 * Turns a formula's placeholder syntax into an expression string that the evaluation context's
 * evaluator can run. SetFormInstance, and SetEvalContext when a name may resolve to a dimension,
 * must be called before InitFormulaAndVars, because the first regex pass reads both. That first
 * pass maps each placeholder name to a backticked answer reference, a field variable, a dimension
 * prefix or `Item`. The second pass rewrites the field-variable spans that result. Result and
 * IsTrue then evaluate the stored _preppedExpression, so InitFormulaAndVars must run before them.
 */
using TorriTia.Core.Model.Condition;
using TorriTia.Core.Model.Instance;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Synotec.Common.Utils
{
    public partial class FormulaExpr
    {
        public string Formula { get; set; }
        public Dictionary<int, string> FormulaRowVars { get; set; }
        public Dictionary<string, object> FormulaFieldVars { get; set; }

        /// <summary>
        /// This holds the output of InitFormulaAndVars. Result passes it to the evaluator.
        /// </summary>
        protected string _preppedExpression;

        protected bool _containsThisVar;
        private EvaluationContext _evalContext;
        public EvaluationContext EvalContext
        {
            get { return _evalContext; }
        }
        protected FormInstance _formInstance;

        public void SetEvalContext(EvaluationContext ec)
        {
            this._evalContext = ec;
        }
        public void SetFormInstance(FormInstance instance)
        {
            this._formInstance = instance;
        }

        /// <summary>
        /// Initializes formula internal variables
        /// </summary>
        public void InitFormulaAndVars(FormulaPlaceholderType forType, List<HeaderConfig> headers = null)
        {
            // MATCH SYNTAX FOR EVERY EVAL FORMULA
            var primary = Regex.Replace(this.Formula, FormulaExpr.PlaceholderRegexString, new MatchEvaluator((match) => {
                // Group 3 of the placeholder pattern is the referenced name, and each branch below
                // picks a replacement for it.
                var f = match.Groups[3].ToString();

                // Names that are neither dimension locals nor already field variables are looked
                // up, first as form answers, then as headers, then as dimensions.
                if (!DimensionsLogic.DimensionLocals.ContainsKey(f) && !f.StartsWith(_FieldVarBeginString))
                {
                    if (this._formInstance.AnswerOfId(f, null, null) != null)
                    {
                        return $"`{f}`";
                    }
                    else if (!f.StartsWith("item"))
                    {
                        // When headers is null, hdr stays null, so every non-answer name that does
                        // not start with "item" falls through to the dimension case.
                        var hdr = headers?.FirstOrDefault(h => h.Name == f);

                        if (hdr != null)
                        {
                            return $"{_FieldVarBeginString} {f}";
                        }
                        else
                        {
                            // This reads _evalContext, so the context must be set before this pass
                            // runs.
                            var dmcase = DimensionsLogic.CheckCaseForFieldName(this._evalContext, f);
                            return DimensionsLogic.BeginDimensionString(dmcase);
                        }
                    }
                    // A name starting with "item" that is not an answer becomes the literal
                    // `Item`.
                    return "`Item`";
                }
                else
                {
                    // SA
                    return $"{DimensionsLogic.BeginDimensionString(DimensionsLogic.DimensionLocals[f], forType)}";
                }
            }));

            // FILTER OUT SINGLE QUOTES AND MEANINGLESS PLACEHOLDERS
            var final = Regex.Replace(primary, FormulaExpr.FieldVarRegexString, new MatchEvaluator((match) => {

                // Get matched values of row var and field replace with values
                // SA
                var rv = Regex.Replace(match.Groups[4].ToString().Replace("'", ""), DimensionsLogic.DimensionLocalRegexString, new MatchEvaluator((m) => {
                    // If non table field value
                    // SA
                    int rowno = -1;
                    // A purely numeric group 3, such as a row number, is dropped from the
                    // rewritten text.
                    if (int.TryParse(m.Groups[3].ToString(), out rowno))
                    {
                        return "";
                    }
                    else
                    {
                        // If field is a ref answer override the dim string
                        var forcelocated = m.Groups[3].ToString();
                        // A name found among the template answers keeps its exact text. Any other
                        // name has surrounding backticks trimmed.
                        if (this._formInstance.TemplateAnswers.ContainsKey(forcelocated))
                        {
                            return $"{_FieldVarBeginString} {forcelocated}";
                        }
                        else
                        {
                            // SAR.MO-X(`#_dimension`)*SAR.MO-Y(`#_dimension`) -> `{{VAR|fieldname}}`*`{{VAR|fieldname}}`
                            return $"{_FieldVarBeginString} {m.Groups[3].ToString().Trim('`')}";
                        }
                    }
                }));

                // Remove empty parentheses and blank spaces or return new
                // Finally replace all of the match substring with the reworked values
                var temp = $"`{rv.Trim()}`";
                // When the wrapped text starts with "`' = ", only the trimmed part after "= " is
                // kept in backticks. For example, "`' = x`" becomes "`x`".
                temp = new Regex(@"^(`' = (.*?)`)").Replace(temp, match2 =>
                {
                    return temp = $"`{match2.Groups[2].ToString().Trim()}`";
                });
                // Text matching EmptyP is removed entirely, so it leaves nothing in the
                // expression.
                return EmptyP.IsMatch(temp) ? "" : temp;
            }));

            // Finally replace all of the match substring with the reworked values
            _preppedExpression = final;
            // Prepare runs after _preppedExpression is assigned, so an override sees the new value.
            this.Prepare();
        }
        public virtual void Prepare() { }

        #region Methods
        public FormulaExpr()
        {
        }
        public bool IsTrue(object thisValue = null)
        {
            // A null or empty formula counts as true without calling the evaluator.
            if (this.Formula == null || this.Formula.Length == 0)
            {
                return true;
            }
            // The result must equal bool.TrueString ("True") exactly. A null result, such as when
            // no context is set, counts as false.
            return bool.TrueString == this.Result(thisValue);
        }
        public string Result(object thisValue = null)
        {
            // This returns null when no evaluation context has been set. The thisValue argument is
            // not passed on.
            return this._evalContext?.Evaluator.EvalString(_preppedExpression);
        }
        #endregion
    }
}
