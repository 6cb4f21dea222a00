using Synotec.Mobile;
using Synotec.Mobile.Data.Models;
using Synotec.Mobile.Presenters.FormWidgets;
using Synotec.Win.UI.Helpers;
using System.Windows.Controls;

namespace Synotec.Win.Pages.FormWidgets
{
    /// <summary>
    /// Created by name through FormWidgetHost; keep the parameterless constructor.
    /// </summary>
    public class ChoicesDropDownWidget : FormWidgetBase
    {
        public override void ConfigAndAttach(FormVWidget vWidget)
        {

        }
        public ChoicesDropDownWidget()
        {
            
		}
    }
}
