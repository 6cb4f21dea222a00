/*
 * Adds capture, choose and play buttons to BinaryVWidget, which reads the stored recording's name
 * and paths from its presenter rather than keeping them itself.
 */
using Synotec.Mobile.UI;
using Synotec.Mobile.Utils;
using Xamarin.Forms;

namespace Synotec.Mobile.Presenters.FormWidgets
{
	public class AudioVWidget : BinaryVWidget
	{
		private VButton captureBtn;
		private VButton chooseBtn;
		private VButton playBtn;

		public VButton CaptureBtn { get => captureBtn; set => captureBtn = value; }
		public VButton ChooseBtn { get => chooseBtn; set => chooseBtn = value; }
		public VButton PlayBtn { get => playBtn; set => playBtn = value; }

		public AudioVWidget() : base()
		{
		}
	}
}
