/*
 * Native widget for a geo-point V-widget: the location text first, then GPS, map, address and
 * clear buttons; AddLabel and AddButton skip any V-element that is null.
 */
using System.Windows.Controls;
using Synotec.Mobile;
using Synotec.Mobile.Presenters;
using Synotec.Mobile.Presenters.FormWidgets;
using Synotec.Win.UI.Controls;

namespace Synotec.Win.Pages.FormWidgets
{
    public class GeoPointWidget : FormWidgetBase
    {
        public GeoPointWidget()
        {
            
		}

        public override void ConfigAndAttach(FormVWidget vWidget)
        {
            base.ConfigAndAttach(vWidget);
            var geo = (GeoPointVWidget)vWidget;
            AddLabel(geo.LocationDisplay);
            AddButton(geo.GPSBtn);
            AddButton(geo.MapBtn);
            AddButton(geo.AddressBtn);
            AddButton(geo.ClearBtn);
        }
    }
}
