using Synotec.Mobile;
using Synotec.Mobile.Data.Models;
using Synotec.Mobile.UI;
using Synotec.Mobile.Presenters.FormWidgets;
using System.Windows.Controls;
using System.Windows;
using Synotec.Win.UI.Helpers;

namespace Synotec.Win.Pages.FormWidgets
{
    public class TableSectionWidget : FormWidgetBase
    {
        private Grid headers;
        private Grid rowsPane;
        private TableSectionVWidget _vWidget;
        public override void ConfigAndAttach(FormVWidget vWidget)
        {
            
        }
        /// <summary>
        /// Headers are one flat layout of labels, while rows nest one layout per row.
        /// </summary>
        public void OnHeadersChanged(VDynamicLayout<VLabel> headers)
        {
            
        }
        public void OnRowsChanged(VDynamicLayout<VDynamicLayout<VLabel>> rows)
        {
            
        }
        /// <summary>
        /// FormWidgetHost needs this public parameterless constructor to create the widget by name.
        /// </summary>
        public TableSectionWidget()
        {
            
        }
    }
}
