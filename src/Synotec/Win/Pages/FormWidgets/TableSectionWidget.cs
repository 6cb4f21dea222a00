/*
 * Shows a table-section V-widget as a header grid above a rows grid, then the add-row button if
 * present. Both grids are rebuilt from their V-layouts whenever those report a change. Both take
 * column widths from ColumnWidth, so header and data columns at the same index get the same star
 * share.
 */
using System.Linq;
using Synotec.Mobile;
using Synotec.Mobile.UI;
using Synotec.Mobile.Presenters.FormWidgets;
using System.Windows.Controls;
using System.Windows;

namespace Synotec.Win.Pages.FormWidgets
{
    public class TableSectionWidget : FormWidgetBase
    {
        private Grid headers;
        private Grid rowsPane;
        /// <summary>
        /// Kept so that ColumnWidth can read ColumnSizes on every rebuild.
        /// </summary>
        private TableSectionVWidget _vWidget;
        public override void ConfigAndAttach(FormVWidget vWidget)
        {
            base.ConfigAndAttach(vWidget);
            _vWidget = (TableSectionVWidget)vWidget;
            headers = new Grid();
            rowsPane = new Grid();
            AddToHorizontalLayout(headers);
            AddToHorizontalLayout(rowsPane);
            if (_vWidget.Headers != null)
            {
                _vWidget.Headers.ChildrenChanged = OnHeadersChanged;
                OnHeadersChanged(_vWidget.Headers);
            }
            if (_vWidget.Rows != null)
            {
                _vWidget.Rows.ChildrenChanged = OnRowsChanged;
                OnRowsChanged(_vWidget.Rows);
            }
            AddButton(_vWidget.RowAddBtn);
        }
        public void OnHeadersChanged(VDynamicLayout<VLabel> headers)
        {
            // Here this.headers is the native grid; the parameter of the same name is the
            // V-layout.
            this.headers.Children.Clear();
            this.headers.ColumnDefinitions.Clear();
            foreach (var header in headers.Children)
            {
                var index = this.headers.ColumnDefinitions.Count;
                this.headers.ColumnDefinitions.Add(new ColumnDefinition { Width = ColumnWidth(index) });
                var text = new TextBlock { FontWeight = FontWeights.Bold, Margin = new Thickness(2) };
                Grid.SetColumn(text, index);
                this.headers.Children.Add(text);
                header.Attach(text);
            }
        }
        /// <summary>
        /// A column's width: its share from ColumnSizes, else an equal share.
        /// </summary>
        private GridLength ColumnWidth(int index)
        {
            var sizes = _vWidget.ColumnSizes;
            // Example: ColumnSizes [2, 1] gives 2* and 1* to columns 0 and 1; a column 2, or any
            // share of 0 or less, gets 1*.
            return new GridLength(sizes != null && index < sizes.Count && sizes[index] > 0 ? sizes[index] : 1, GridUnitType.Star);
        }
        public void OnRowsChanged(VDynamicLayout<VDynamicLayout<VLabel>> rows)
        {
            rowsPane.Children.Clear();
            rowsPane.RowDefinitions.Clear();
            rowsPane.ColumnDefinitions.Clear();
            // The rows grid gets as many columns as its longest row, so rows of 3 and 2 labels
            // give 3 columns, with column 2 left empty in the shorter row. An empty Rows gives no
            // columns, because Max would throw on an empty sequence.
            var columns = rows.Children.Count == 0 ? 0 : rows.Children.Max(r => r.Children.Count);
            for (var c = 0; c < columns; c++)
                rowsPane.ColumnDefinitions.Add(new ColumnDefinition { Width = ColumnWidth(c) });
            foreach (var row in rows.Children)
            {
                rowsPane.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                for (var c = 0; c < row.Children.Count; c++)
                {
                    var text = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(2) };
                    Grid.SetRow(text, rowsPane.RowDefinitions.Count - 1);
                    Grid.SetColumn(text, c);
                    rowsPane.Children.Add(text);
                    row.Children[c].Attach(text);
                }
            }
        }
        public TableSectionWidget()
        {
            
        }
    }
}
