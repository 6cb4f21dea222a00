using TorriTia.Core.Model;

namespace TorriTia.Form.Api
{
    /// <summary>
    /// The constraint message and the formula text a prompt shows.
    /// </summary>
    public partial class FormEntryPrompt
    {
        /// <summary>
        /// The message of the node's constraint in the language given (the form's when null);
        /// null when the node has no constraint.
        /// </summary>
        public string GetConstraintText(string locale)
        {
            if (this.mTreeElement == null || this.mTreeElement.Constraint == null)
            {
                return null;
            }
            string message = this.mTreeElement.Constraint.Message;
            return message == null ? null : this.form.fillTemplateString(message, this.mTreeElement.GetRef());
        }

        /// <summary>
        /// The formula's value at this prompt's node, or at the reference given.
        /// </summary>
        public string EvalFormula(string formula, Core.Model.Instance.TreeReference reference)
        {
            if (string.IsNullOrEmpty(formula))
            {
                return formula;
            }
            Core.Model.Instance.TreeReference at = reference ?? (this.index != null ? this.index.Reference : null);
            return new TorriTia.Xpath.XPathConditional(formula).EvalReadable(this.form.MainInstance, this.form.EvaluationContext.Rebase(at));
        }
    }
}
