using Synotec.Mobile;
using Synotec.Mobile.Data.Models;
using Synotec.Mobile.Presenters;
using Synotec.Mobile.Presenters.FormWidgets;
using Synotec.Mobile.UI;
using Synotec.Win.UI;
using Synotec.Win.UI.Helpers;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Synotec.Win.Pages.FormWidgets
{
    /// <summary>
    /// Also built for Sections and Steps key paths, which FormWidgetHost redirects here when no
    /// type of that name loads.
    /// </summary>
    public class ChoicesListWidget : FormWidgetBase
    {
        private Grid items;
        public override void ConfigAndAttach(FormVWidget vWidget)
        {
            
        }
        private void OnVCheckBoxItemsChanged(VDynamicLayout<VCheckBoxListItem> a)
        {
            
        }
        public ChoicesListWidget()
        {
            
        }
    }
}
