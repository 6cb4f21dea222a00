using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters.FormWidgets
{
	/// <summary>
	/// A section adds only an image and a divider to the base form widget.
	/// </summary>
	public class SectionVWidget : FormVWidget
	{ 
        #region Components
        public VImage Image { get; set; }

        public VDivider Divider { get; set; }
        #endregion
    }
}
