using Synotec.Mobile;
using Synotec.Mobile.Data.Models;
using Synotec.Mobile.Presenters.FormWidgets;
using Synotec.Win.UI.Helpers;
using System.Windows.Controls;

namespace Synotec.Win.Pages.FormWidgets
{
    /// <summary>
    /// FormWidgetHost creates this by name, so the class name and its public parameterless
    /// constructor must stay.
    /// </summary>
    public class GalleryMediaWidget : FormWidgetBase
    {
        public GalleryMediaWidget()
        {
            
        }
        public override void ConfigAndAttach(FormVWidget vWidget)
        {

        }
    }
}
