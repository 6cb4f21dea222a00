/*
 * Shows a gallery V-widget as capture and choose buttons followed by a grid of rows. Each row is a
 * horizontal strip of text blocks attached to the V-labels of one row. The grid is rebuilt
 * whenever the rows V-layout reports a change; with no rows V-layout, only the buttons appear.
 */
using System.Windows;
using System.Windows.Controls;

using Synotec.Mobile;
using Synotec.Win.UI;
using Synotec.Mobile.UI;
using Synotec.Mobile.Presenters.FormWidgets;
using Synotec.Win.UI.Controls;

namespace Synotec.Win.Pages.FormWidgets
{
    public class GalleryWidget : FormWidgetBase
    {
        private Grid rowsPane;
        /// <summary>
        /// Kept so that OnRowsChanged can read ImageSize on each rebuild.
        /// </summary>
        private GalleryVWidget _vWidget;
        public override void ConfigAndAttach(FormVWidget vWidget)
        {
            base.ConfigAndAttach(vWidget);
            _vWidget = (GalleryVWidget)vWidget;
            AddButton(_vWidget.CaptureBtn);
            AddButton(_vWidget.ChooseBtn);
            rowsPane = new Grid();
            AddToHorizontalLayout(rowsPane);
            if (_vWidget.Rows != null)
            {
                _vWidget.Rows.ChildrenChanged = OnRowsChanged;
                OnRowsChanged(_vWidget.Rows);
            }
        }
        public void OnRowsChanged(VDynamicLayout<VDynamicLayout<VLabel>> rows)
        {
            rowsPane.Children.Clear();
            rowsPane.RowDefinitions.Clear();
            foreach (var row in rows.Children)
            {
                rowsPane.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                var cells = new StackPanel { Orientation = Orientation.Horizontal };
                Grid.SetRow(cells, rowsPane.RowDefinitions.Count - 1);
                rowsPane.Children.Add(cells);
                foreach (var cell in row.Children)
                {
                    // An ImageSize of 0 or less leaves the width as NaN, WPF's auto size, so the
                    // cell fits its content; an ImageSize of 80 makes each cell 80 units wide.
                    var text = new TextBlock { Width = _vWidget.ImageSize > 0 ? _vWidget.ImageSize : double.NaN, Margin = new Thickness(2) };
                    cells.Children.Add(text);
                    cell.Attach(text);
                }
            }
        }
        public GalleryWidget()
        {
            
        }
    }
}
