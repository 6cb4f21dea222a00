using System.Windows.Controls;
using Synotec.Mobile;
using Synotec.Mobile.Data.Models;
using Synotec.Mobile.Presenters;
using Synotec.Mobile.Presenters.FormWidgets;
using Synotec.Mobile.Presenters.Forms;
using System.Windows.Media.Effects;
using Synotec.Win.UI.Controls;
using Synotec.Win.UI.Helpers;

namespace Synotec.Win.Pages.FormWidgets
{
    /// <summary>
    /// FormWidgetHost creates this by name, so the class name and parameterless constructor must
    /// stay.
    /// </summary>
    public class SketchWidget : FormWidgetBase
    {
        public override void ConfigAndAttach(FormVWidget vWidget)
        {
           
        }
        public SketchWidget()
        {
            
        }
    }
}
