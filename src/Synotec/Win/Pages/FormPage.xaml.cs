using Synotec.Mobile.Presenters;
using Synotec.Mobile.UI;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Synotec.Win.Pages
{
    public partial class FormPage : ScreenPageBase
    {
        private UserControl _pageContent;

        public new FormPR Presenter
        {
            get => (FormPR)base.Presenter; 
        }

        /// <summary>
        /// Setting this replaces whatever the container shows, and null leaves it empty.
        /// </summary>
        UserControl PageContent
        {
            set
            {
                Container.Children.Clear();
                if (value != null)
                {
                    // The container was just cleared, so Add and Insert(0) both leave the value as
                    // its only child.
                    if (PageContent is null)
                        Container.Children.Add(value);
                    else
                        Container.Children.Insert(0, value);
                }

                _pageContent = value;
            }
            get => _pageContent;
        }

        public FormPage()
        {
            InitializeComponent();
            Move_R(1, 20);
            Move_L(1);
            Scale(-1, 1, 1, 1);
        }

        /// <summary>
        /// Each new tab is placed by item count and adds a column definition. With 3 items it goes
        /// to column 3 % 2 = 1, row 3 / 2 = 1.
        /// </summary>
        void DisplayTabLayout(VDynamicLayout<VButton> view)
        {
            const int COL_NO = 2;

            view.LastItemOrDefault.Margin = GetThickness(5);
            view.LastItemOrDefault.TileSize = new Size(85, 48);
            var col = view.Items.Count % COL_NO;
            var row = view.Items.Count / COL_NO;
            PagesTab.ColumnDefinitions.Add(new ColumnDefinition());
            var container = new Grid();
            container.Children.Add(view.LastItemOrDefault);
            PagesTab.Children.Add(container);

            Grid.SetColumn(container, col);
            Grid.SetRow(container, row);
        }

        /// <summary>
        /// Waits synchronously for the page view. A faulted task makes Wait throw
        /// AggregateException, and a result that is not a UserControl makes the cast throw.
        /// </summary>
        void SetSelectedPage()
        {
            if (Presenter.SelectedPage is null)
                PageContent = null;
            else
            {
                var contentTask = Presenter.SelectedPage.View();
                contentTask.Wait();
                PageContent = (UserControl)contentTask.Result;
            }
        }
        /// <summary>
        /// This only acts when the page content's root is a ScrollViewer. Otherwise HasScrollbar
        /// has no effect.
        /// </summary>
        protected override void ToggleScrollbar()
        {
            if (PageContent?.Content is ScrollViewer scroller)
            {
                if (Presenter.HasScrollbar)
                    scroller.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
                else
                    scroller.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            }
        }
    }
}
