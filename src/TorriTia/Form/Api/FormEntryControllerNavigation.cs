using TorriTia.Core.Model;
using TorriTia.Core.Model.Instance;

namespace TorriTia.Form.Api
{
    /// <summary>
    /// The events at an index and the index steps the stepping methods build on.
    /// </summary>
    public partial class FormEntryController
    {
        public FormIndex GetFormIndex()
        {
            return Model.CurrentIndex;
        }

        public FormEntryCaption GetCaptionPrompt(FormIndex index)
        {
            return Model.GetCaptionPrompt(index);
        }

        /// <summary>
        /// The event at an index: the beginning or end of the form, a question, a group, or a
        /// repeat (an instance, or the template where a new one is added).
        /// </summary>
        public int GetEvent(FormIndex index)
        {
            if (index.IsBeginningOfFormIndex)
                return EVENT_BEGIN_OF_FORM;
            if (index.IsEndOfFormIndex)
                return EVENT_END_OF_FORM;
            return Model.GetEvent(index);
        }

        public int GetEvent()
        {
            return GetEvent(Model.CurrentIndex);
        }

        /// <summary>
        /// Every index is already its own level, so there is no group to step out of.
        /// </summary>
        private FormIndex GetIndexOutsideGroup(FormIndex index)
        {
            return index;
        }

        /// <summary>
        /// The relevant index before this one, or the beginning of the form.
        /// </summary>
        private FormIndex StepIndexOut(FormIndex index)
        {
            return Model.Form.Previous(index);
        }

        /// <summary>
        /// From the end of the form, the last relevant index; otherwise the index itself.
        /// </summary>
        private FormIndex BuildCompleteIndexBackward(FormIndex index)
        {
            return index.IsEndOfFormIndex ? Model.Form.Previous(index) : index;
        }

        /// <summary>
        /// The index of repeat instance n (the last one for -1) of the repeat at or above the
        /// current index.
        /// </summary>
        public virtual FormIndex DescendIntoRepeat(int n)
        {
            FormIndex repeat = Model.CurrentIndex.RepeatParent;
            if (repeat == null)
                return Model.CurrentIndex;
            TreeElement node = Model.Form.MainInstance.ResolveReference(repeat.Reference);
            TreeElement parent = node.Parent;
            TreeElement found = null;
            for (int i = 0; i < parent.GetNumChildren(); i++)
            {
                TreeElement c = parent.GetChildAt(i);
                if (c.Name != node.Name || c.Multiplicity == TreeReference.INDEX_TEMPLATE)
                    continue;
                if (n == -1 ? (found == null || c.Multiplicity > found.Multiplicity) : c.Multiplicity == n)
                    found = c;
            }
            return found == null ? FormIndex.CreateEndOfFormIndex(Model.Form) : Model.Form.GetFormIndexByReference(found.GetRef());
        }
    }
}
