using System.Windows.Controls;

using Synotec.Mobile;
using Synotec.Win.UI.Helpers;
using Synotec.Win.UI;
using Synotec.Mobile.UI;
using Synotec.Mobile.Presenters.FormWidgets;
using Synotec.Win.UI.Controls;

namespace Synotec.Win.Pages.FormWidgets
{
    public class GalleryWidget : FormWidgetBase
    {
        private Grid rowsPane;
        private GalleryVWidget _vWidget;
        public override void ConfigAndAttach(FormVWidget vWidget)
        {
           
        }
        /// <summary>
        /// Rows arrive as a layout of layouts of labels: the outer level holds the rows and the
        /// inner level holds each row's cells.
        /// </summary>
        public void OnRowsChanged(VDynamicLayout<VDynamicLayout<VLabel>> rows)
        {
            
        }
        /// <summary>
        /// FormWidgetHost needs this public parameterless constructor.
        /// </summary>
        public GalleryWidget()
        {
            
        }
    }
}
