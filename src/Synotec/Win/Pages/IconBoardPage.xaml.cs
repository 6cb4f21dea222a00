using Synotec.Mobile.Presenters;
using Synotec.Mobile.UI;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Synotec.Win.Pages
{
    public partial class IconBoardPage: ScreenPageBase
    {
        public new IconBoardPR Presenter => (IconBoardPR)base.Presenter;

        public IconBoardPage()
        {
            InitializeComponent();
            Move_R(1, 20);
            Move_L(1);
            Scale(-1, 1, 1, 1);
        }

        protected override void AttachPage()
        {
            base.AttachPage();
            Presenter.OnTilesLayoutChanged += DisplayTiles;
            Presenter.OnTrayLayoutChanged += DisplayTray;
        }

        /// <summary>
        /// Builds one horizontal stack per tile row. Each call adds new rows without removing those
        /// added earlier.
        /// </summary>
        void DisplayTiles(VDynamicLayout<VDynamicLayout<VBadgeButton>> tiles)
        {
            foreach (var row in tiles.Items)
            {
                var stackPnl = new StackPanel();
                stackPnl.Orientation = Orientation.Horizontal;

                // Tile width is the column width minus the row height, so 400 wide and 100 high
                // gives 300. Before layout both are 0.
                double taskColumnWidth = IconRows.ColumnDefinitions[0].ActualWidth - IconRows.RowDefinitions[0].ActualHeight;
                foreach (var column in row.Items)
                {
                    column.Margin = GetThickness(10);
                    column.TileSize = new Size(taskColumnWidth, IconRows.RowDefinitions[0].ActualHeight);
                    stackPnl.Children.Add(column);
                }

                // Tiles whose TextRowNumber differs from the row's highest are set to it. Max
                // skips nulls, and an empty row gives null rather than an exception.
                int? maxTextRow = row.Items.Max(r => r.TextRowNumber);
                foreach (var column in row.Items.Where(r => r.TextRowNumber != maxTextRow)) column.TextRowNumber = maxTextRow ?? -1;

                IconRows.Children.Add(stackPnl);
            }
        }

        /// <summary>
        /// Tray icons are square at half the view dimension, so 96 gives 48 by 48.
        /// </summary>
        void DisplayTray(VDynamicLayout<VBadgeButton> view)
        {
            view.LastItemOrDefault.Margin = GetThickness(5);
            view.LastItemOrDefault.TileSize = new Size(view.Dimension / 2, view.Dimension / 2);
            TrayIcons.Children.Add(view.LastItemOrDefault);
        }

        /// <summary>
        /// Removing both handlers means the detached page no longer handles tile or tray changes.
        /// </summary>
        public override void DetachPage()
        {
            base.DetachPage();
            Presenter.OnTilesLayoutChanged -= DisplayTiles;
            Presenter.OnTrayLayoutChanged -= DisplayTray;
            Presenter.StopLayoutMonitoring();
        }
    }
}
