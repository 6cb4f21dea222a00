using Synotec.Mobile.Presenters;
using Synotec.Mobile.UI;
using Synotec.Win.UI.Controls;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Synotec.Win.Pages
{
    public partial class DetailPage : ScreenPageBase
    {
        /// <summary>
        /// Casts the base presenter, so attaching any presenter other than a DetailPR throws
        /// InvalidCastException.
        /// </summary>
        public new DetailPR Presenter => (DetailPR)base.Presenter;

        public DetailPage()
        {
            InitializeComponent();
        }

        protected override void AttachPage()
        {
            base.AttachPage();
            Presenter.OnScreenLayoutChanged += DisplayLayouts;
            // The lines were built before this page attached: build them again for the page.
            Presenter.Load();
        }

        /// <summary>
        /// Each change appends only the layout's newest line, and lines already shown stay in
        /// place; the first line of a new load replaces those shown.
        /// </summary>
        void DisplayLayouts(VDynamicLayout<VDetailLine> details)
        {
            if (details.Count == 1)
            {
                Lines.Children.Clear();
                Lines.RowDefinitions.Clear();
            }
            var line = CreateLine(details.Children.LastOrDefault());
            Lines.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Grid.SetRow(line, Lines.RowDefinitions.Count - 1);
            Lines.Children.Add(line);
        }

        /// <summary>
        /// A line's native layout: thumbnail, left title, right title, right button, and the
        /// image under them; each part is attached to its V element.
        /// </summary>
        static Grid CreateLine(VDetailLine line)
        {
            var grid = new Grid { Margin = new Thickness(10, 5, 10, 5) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            AddPart(grid, line.ThumbLeft, new Image { Width = 32, Height = 32 }, 0, 0, 1);
            AddPart(grid, line.TitleLeft, new TextBlock { FontWeight = FontWeights.Bold, VerticalAlignment = VerticalAlignment.Center }, 1, 0, 1);
            AddPart(grid, line.TitleRight, new TextBlock { TextWrapping = TextWrapping.Wrap, VerticalAlignment = VerticalAlignment.Center }, 2, 0, 1);
            AddPart(grid, line.RightBtn, new IconButton(), 3, 0, 1);
            AddPart(grid, line.Image, new Image { MaxHeight = 300 }, 0, 1, 4);
            line.Attach(grid);
            return grid;
        }

        static void AddPart(Grid grid, VVisualElement part, FrameworkElement native, int column, int row, int columnSpan)
        {
            Grid.SetColumn(native, column);
            Grid.SetRow(native, row);
            Grid.SetColumnSpan(native, columnSpan);
            grid.Children.Add(native);
            part.Attach(native);
        }

        public override void DetachPage()
        {
            base.DetachPage();
            Presenter.OnScreenLayoutChanged -= DisplayLayouts;
        }
    }
}
