using Synotec.Mobile;
using Synotec.Mobile.Data.Models;
using Synotec.Mobile.Presenters;
using Synotec.Mobile.Presenters.FormWidgets;
using Synotec.Win.Pages.Controls;
using Synotec.Win.UI;
using Synotec.Win.UI.Helpers;
using System.Windows;
using System.Windows.Controls;

namespace Synotec.Win.Pages.FormWidgets
{
    /// <summary>
    /// FormWidgetHost creates this for a key path ending in Step, not Steps; Steps goes to
    /// ChoicesListWidget.
    /// </summary>
    public class StepWidget : FormWidgetBase
    {    
        public override void ConfigAndAttach(FormVWidget vWidget)
        {

        }
        public StepWidget()
        {
            
		}
    }
}
