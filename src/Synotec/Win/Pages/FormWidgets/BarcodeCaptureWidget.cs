using Synotec.Mobile;
using Synotec.Mobile.Data.Models;
using Synotec.Mobile.Presenters.FormWidgets;
using Synotec.Win.UI.Helpers;
using System.Windows.Controls;

namespace Synotec.Win.Pages.FormWidgets
{
    /// <summary>
    /// FormWidgetHost creates this by name, so keep the class name and parameterless constructor.
    /// </summary>
    public class BarcodeCaptureWidget : FormWidgetBase
    {
        public BarcodeCaptureWidget()
        {
            
        }
        public override void ConfigAndAttach(FormVWidget vWidget)
        {

        }
    }
}
