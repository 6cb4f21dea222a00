using Synotec.Mobile;
using Synotec.Mobile.Data.Models;
using Synotec.Mobile.Presenters.FormWidgets;
using Synotec.Mobile.UI;
using Synotec.Win.Codes.FormWidgets;
using Synotec.Win.UI;
using Synotec.Win.UI.Controls;
using Synotec.Win.UI.Helpers;
using System.Windows;
using System.Windows.Controls;

namespace Synotec.Win.Pages.FormWidgets
{
    /// <summary>
    /// Created from a KeyPath ending in ChoicesButtons, so keep the class name and parameterless
    /// constructor.
    /// </summary>
    public class ChoicesButtonsWidget : FormWidgetBase
    {
        private StackPanel itemsLayout;
        public override void ConfigAndAttach(FormVWidget vWidget)
        {

        }
        private void OnVButtonItemsChanged(VDynamicLayout<VButton> a)
        {
            
        }
        public ChoicesButtonsWidget()
        {
            
        }
    }
}
