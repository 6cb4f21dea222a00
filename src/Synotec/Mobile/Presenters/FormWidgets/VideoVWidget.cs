/*
 * Gives BinaryVWidget three buttons as settable components, for capture, choice and play, with no
 * behavior.
 */
using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters.FormWidgets
{
	public class VideoVWidget : BinaryVWidget
	{
        #region Components
                
        public VButton CaptureBtn { get; set; }

        public VButton ChooseBtn { get; set; }

        public VButton PlayBtn { get; set; }
        #endregion
    }
}
