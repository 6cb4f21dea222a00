using Synotec.Mobile.Presenters;
using Synotec.Mobile.UI;
using Synotec.Win.UI.Controls;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Synotec.Win.Pages
{
    public partial class FilterPage : ShelledPageBase
    {
        public new FilterPR Presenter => (FilterPR)base.Presenter;

        public FilterPage()
        {
            InitializeComponent();
            Move_L(1);
            Scale(-1, 1);
        }

        protected override void AttachPage()
        {
            base.AttachPage();
            Presenter.OnFilterLayoutChanged += DisplayFilter;
            // The lines were drawn before this page attached: draw them again for the page.
            Presenter.DrawFilterLines();

            // The buttons take the presenter's flags as they stand at attach time.
            ApplyBtn.IsEnabled = Presenter.CanApplyFilter;
            ClearBtn.IsEnabled = Presenter.CanClearFilter;
        }

        /// <summary>
        /// Each layout change appends only the newest filter line to FilterLines; the first line
        /// of a new drawing replaces those shown, and a drawing with no lines clears them.
        /// </summary>
        void DisplayFilter(VDynamicLayout<VFilterLine> filters)
        {
            if (filters.Count <= 1)
            {
                FilterLines.Children.Clear();
                FilterLines.RowDefinitions.Clear();
            }
            ClearBtn.IsEnabled = Presenter.CanClearFilter;
            if (filters.Count == 0)
                return;
            var line = CreateLine(filters.Children.LastOrDefault());
            FilterLines.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Grid.SetRow(line, FilterLines.RowDefinitions.Count - 1);
            FilterLines.Children.Add(line);
        }

        /// <summary>
        /// A filter line's native row: header and operator pickers, the value picker or box, and
        /// the remove button; each attached to its V element.
        /// </summary>
        static StackPanel CreateLine(VFilterLine line)
        {
            var row = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(5) };
            AddPart(row, line.HeaderPckr, new PickerView { MinWidth = 120 });
            AddPart(row, line.TypePckr, new PickerView { MinWidth = 120 });
            AddPart(row, line.ValuePckr, new PickerView { MinWidth = 160 });
            AddPart(row, line.ValueBox, new TextBox { MinWidth = 160 });
            AddPart(row, line.RemoveBtn, new IconButton());
            return row;
        }

        static void AddPart(StackPanel row, VVisualElement part, FrameworkElement native)
        {
            native.Margin = new Thickness(0, 0, 5, 0);
            row.Children.Add(native);
            part.Attach(native);
        }
    }
}
