using TorriTia.Core.Model;
using TorriTia.Core.Model.Instance;

namespace TorriTia.Form.Api
{
    /// <summary>
    /// Index moves and the relevance and compound-group tests the caption hierarchy uses.
    /// </summary>
    public partial class FormEntryModel
    {
        /// <summary>
        /// Moves to the index; the position given is the one the index already carries.
        /// </summary>
        public void SetQuestionIndex(FormIndex index, int multiplicity)
        {
            SetQuestionIndex(index);
        }

        /// <summary>
        /// The next index in the form; with descend false the elements inside the current one are
        /// passed over.
        /// </summary>
        public FormIndex IncrementIndex(FormIndex index, bool descend)
        {
            FormIndex next = this.Form.Next(index);
            if (!descend && index.Reference != null)
            {
                while (next.IsInForm && index.Reference.IsParentOf(next.Reference, true))
                    next = this.Form.Next(next);
            }
            return next.IsEndOfFormIndex ? null : next;
        }

        /// <summary>
        /// Whether every group holding the index is relevant.
        /// </summary>
        public bool IndexIsInRelevantGroup(FormIndex index)
        {
            TreeElement element = this.Form.GetChild(index);
            for (TreeElement p = element == null ? null : element.Parent; p != null; p = p.Parent)
            {
                if (!p.IsRelevant())
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Whether a group holding the index is a compound (unbound-position) element.
        /// </summary>
        public bool IsIndexInCompoundGroup(FormIndex index)
        {
            TreeElement element = this.Form.GetChild(index);
            for (TreeElement p = element == null ? null : element.Parent; p != null; p = p.Parent)
            {
                if (p.Multiplicity == TreeReference.INDEX_UNBOUND)
                    return true;
            }
            return false;
        }

        public bool IsIndexCompoundContainer()
        {
            return this.IsIndexCompoundContainer(this.CurrentIndex);
        }
    }
}
