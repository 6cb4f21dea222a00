/*
 * Gives BinaryVWidget two buttons, an image and two labels as settable components, with no
 * behavior of its own.
 */
using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters.FormWidgets
{
	public class ImageVWidget : BinaryVWidget
	{
        #region Components        
        public VButton CaptureBtn { get; set; }
        public VButton ChooseBtn { get; set; }
        public VImage Image { get; set; }
        public VLabel InfoText { get; set; }
        public VLabel GeoText { get; set; }
        #endregion
    }
}
