/*
 * Adds capture and choose buttons, an image, and info and geo labels to BinaryVWidget, whose
 * presenter supplies the stored file. Each control is assigned from outside, and the constructor
 * sets nothing.
 */
using Synotec.Mobile.UI;
using Synotec.Mobile.Utils;
using Xamarin.Forms;

namespace Synotec.Mobile.Presenters.FormWidgets
{
	public class GalleryMediaVWidget : BinaryVWidget
	{
		private VButton captureBtn;
		private VButton chooseBtn;
		private VImage image;
		private VLabel infoText;
		private VLabel geoText;


		public VButton CaptureBtn { get => captureBtn; set => captureBtn = value; }
		public VButton ChooseBtn { get => chooseBtn; set => chooseBtn = value; }
		public VImage Image { get => image; set => image = value; }
		public VLabel InfoText { get => infoText; set => infoText = value; }
		public VLabel GeoText { get => geoText; set => geoText = value; }

		public GalleryMediaVWidget() : base()
		{
			

		}

	}
}
