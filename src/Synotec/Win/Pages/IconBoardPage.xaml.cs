using Synotec.Mobile.Presenters;
using Synotec.Mobile.UI;
using Synotec.Win.UI.Controls;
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
            // The board was laid out before this page attached: lay it out again for the page.
            Presenter.RefreshLayout();
        }

        /// <summary>
        /// Builds one horizontal stack per tile row; each call replaces the rows shown before.
        /// </summary>
        void DisplayTiles(VDynamicLayout<VDynamicLayout<VBadgeButton>> tiles)
        {
            IconRows.Children.Clear();
            // One vertical stack in the grid's one cell, so each tile row shows below the one before.
            var rowsPnl = new StackPanel();
            IconRows.Children.Add(rowsPnl);
            foreach (var row in tiles.Children)
            {
                var stackPnl = new StackPanel();
                stackPnl.Orientation = Orientation.Horizontal;

                // Tile width is the column width minus the row height, so 400 wide and 100 high
                // gives 300. Before layout both are 0.
                double taskColumnWidth = IconRows.ColumnDefinitions[0].ActualWidth - IconRows.RowDefinitions[0].ActualHeight;
                foreach (var column in row.Children)
                {
                    var tile = NativeTile(column);
                    tile.Margin = GetThickness(10);
                    if (taskColumnWidth > 0)
                    {
                        tile.Width = taskColumnWidth;
                        tile.Height = IconRows.RowDefinitions[0].ActualHeight;
                    }
                    stackPnl.Children.Add(tile);
                }

                // Tiles whose text takes fewer lines than the row's longest are given its height,
                // so the texts of a row line up. An empty row has nothing to line up.
                double? maxTextRow = row.Children.Select(r => (double?)NativeTile(r).MinHeight).Max();
                foreach (var column in row.Children.Where(r => NativeTile(r).MinHeight != maxTextRow)) NativeTile(column).MinHeight = maxTextRow ?? 0;

                rowsPnl.Children.Add(stackPnl);
            }
        }

        /// <summary>
        /// Tray icons are square at half the view dimension, so 96 gives 48 by 48.
        /// </summary>
        void DisplayTray(VDynamicLayout<VBadgeButton> view)
        {
            var tile = NativeTile(view.Children.LastOrDefault());
            if (view.Count == 1) TrayIcons.Children.Clear();
            tile.Margin = GetThickness(5);
            double dimension = TrayIcons.ActualHeight > 0 ? TrayIcons.ActualHeight : 96;
            tile.Width = dimension / 2;
            tile.Height = dimension / 2;
            TrayIcons.Children.Add(tile);
        }

        /// <summary>
        /// The tile's native button, made and attached on first use.
        /// </summary>
        static BadgeButton NativeTile(VBadgeButton button)
        {
            if (button.ToNative() == null) button.Attach(new BadgeButton());
            return button.ToNative();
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
