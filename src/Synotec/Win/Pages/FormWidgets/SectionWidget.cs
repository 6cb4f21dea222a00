using Synotec.Mobile;
using Synotec.Mobile.Data.Models;
using Synotec.Mobile.Presenters.FormWidgets;
using Synotec.Win.UI.Controls;
using Synotec.Win.UI.Helpers;
using System.Windows.Controls;

namespace Synotec.Win.Pages.FormWidgets
{
    /// <summary>
    /// Used for a key path ending in Section; Sections is sent to ChoicesListWidget instead.
    /// </summary>
    public class SectionWidget : FormWidgetBase
    {      
        public override void ConfigAndAttach(FormVWidget vWidget)
        {

        }
        public SectionWidget()
        {
            
		}
    }
}
