using Synotec.Mobile.Domain;
using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters.FormWidgets
{
	/// <summary>
	/// Binary field that adds a capture button, an info label and a preview image.
	/// </summary>
	public class SketchVWidget : BinaryVWidget
	{
        #region Components

        public VButton CaptureBtn { get; set; }

        public VLabel InfoText { get; set; }

        public VImage Image { get; set; }

        #endregion
    }

}
