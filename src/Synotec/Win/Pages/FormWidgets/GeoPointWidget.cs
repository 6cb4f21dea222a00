using System.Windows.Controls;
using Synotec.Mobile;
using Synotec.Mobile.Data.Models;
using Synotec.Mobile.Presenters;
using Synotec.Mobile.Presenters.FormWidgets;
using Synotec.Win.UI.Controls;
using Synotec.Win.UI.Helpers;

namespace Synotec.Win.Pages.FormWidgets
{
    /// <summary>
    /// Created by name through FormWidgetHost; keep the parameterless constructor.
    /// </summary>
    public class GeoPointWidget : FormWidgetBase
    {
        public GeoPointWidget()
        {
            
		}

        public override void ConfigAndAttach(FormVWidget vWidget)
        {
          
        }
    }
}
