/*
 * Holds a location question's controls: GPS, map and address buttons and a label showing the
 * location. It derives from BinaryVWidget, so it also carries that class's presenter-backed file
 * state and clear button.
 */
using Synotec.Mobile.Utils;
using Xamarin.Forms;
using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters.FormWidgets
{
	public class GeoPointVWidget : BinaryVWidget
	{
		private VButton gPSBtn;
		private VButton mapBtn;
		private VLabel locationDisplay;
		private VButton addressBtn;

		public VButton GPSBtn { get => gPSBtn; set => gPSBtn = value; }
		public VButton MapBtn { get => mapBtn; set => mapBtn = value; }
		public VLabel LocationDisplay { get => locationDisplay; set => locationDisplay = value; }
		public VButton AddressBtn { get => addressBtn; set => addressBtn = value; }

		public GeoPointVWidget() : base()
		{
		}
	}
}
