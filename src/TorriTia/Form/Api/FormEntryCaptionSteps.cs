using TorriTia.Core.Model;

namespace TorriTia.Form.Api
{
    /// <summary>
    /// What stepping asks of a caption: whether its group must be stepped over as a whole, and
    /// whether another caption lies in a different repeat instance.
    /// </summary>
    public partial class FormEntryCaption
    {
        /// <summary>
        /// True for a group marked required: stepping passes over it as one step.
        /// </summary>
        public bool IsRequired()
        {
            return element is GroupDef && element.Required;
        }

        /// <summary>
        /// Whether this caption's index lies in another repeat instance than the other's.
        /// </summary>
        public bool PathHasChanged(FormEntryCaption other)
        {
            FormIndex mine = index == null ? null : index.RepeatParent;
            FormIndex theirs = other == null || other.index == null ? null : other.index.RepeatParent;
            return mine != theirs;
        }
    }
}
