using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters.FormWidgets
{
    /// <summary>
    /// Layout for one form field, with a title and help text.
    /// </summary>
    public class FormVWidget : VLayout
    {
        public bool IsHorizontal { get; set; }
        public bool IsSmall { get; set; }
        public VLayout TitleLayout { get; set; }
        public VLabel TitleText { get; set; }
        public VLabel HelpText { get; set; }
        /// <summary>
        /// Only calls the base Detach.
        /// </summary>
        public override void Detach() => base.Detach();
    }
}
