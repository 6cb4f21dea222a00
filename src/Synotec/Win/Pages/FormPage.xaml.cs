/*
 * Shows one page of a form at a time, with tabs to switch between pages. The static constructor
 * tells the presenter how to build the native control for each kind of form page view. AttachPage
 * rebuilds the tab grid from the presenter's tabs, then registers callbacks that add later tabs
 * and refresh the shown page. When the selected page changes, its view is built synchronously and
 * swapped into Container, and the scroll bar is set to match the presenter.
 */
using Synotec.Mobile.Presenters;
using Synotec.Mobile.UI;
using Synotec.Win.Pages.FormWidgets;
using Synotec.Win.UI.Controls;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Synotec.Win.Pages
{
    public partial class FormPage : ScreenPageBase
    {
        /// <summary>
        /// Backing field for PageContent, holding the page view now shown.
        /// </summary>
        private UserControl _pageContent;

        public new FormPR Presenter
        {
            get => (FormPR)base.Presenter; 
        }

        /// <summary>
        /// The native view of each kind of form page.
        /// </summary>
        static FormPage()
        {
            // Any other view kind yields null. The cast gives the nested conditionals a common
            // type, UserControl, alongside null.
            FormPR.NativeViewBuilder = v =>
                v is FormStartVView ? new FormStart((FormStartVView)v)
                : v is FormEndVView ? new FormEnd((FormEndVView)v)
                : v is FormValidationVView ? new FormValidation((FormValidationVView)v)
                : v is FormWidgetHostVView ? (UserControl)new FormWidgetHost((FormWidgetHostVView)v)
                : null;
        }

        UserControl PageContent
        {
            set
            {
                (_pageContent as System.IDisposable)?.Dispose();
                // The old view is disposed and removed before the new one is placed, so Container
                // holds at most one page view.
                Container.Children.Clear();
                // A null value leaves Container empty.
                if (value != null)
                {
                    if (PageContent is null)
                        Container.Children.Add(value);
                    else
                        Container.Children.Insert(0, value);
                }

                // Stored after the swap so the next assignment disposes this view.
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
        /// The page's tabs and the page the form is at are shown now and whenever the presenter
        /// changes them.
        /// </summary>
        protected override void AttachPage()
        {
            var tabs = Presenter.Page.PagesTab;
            if (tabs != null)
            {
                // The native tab grid is emptied first so attaching again does not duplicate tabs.
                PagesTab.Children.Clear();
                PagesTab.ColumnDefinitions.Clear();
                PagesTab.RowDefinitions.Clear();
                // DisplayTabLayout places only the newest child, so tabs are re-added one at a
                // time. With three tabs, it sees counts 1, 2 and 3 and places each tab by its
                // index.
                var all = tabs.Children.ToList();
                tabs.Children.Clear();
                foreach (var tab in all)
                {
                    tabs.Children.Add(tab);
                    DisplayTabLayout(tabs);
                }
                // Tabs added later are placed by the same method.
                tabs.ChildrenChanged = v => DisplayTabLayout((VDynamicLayout<VButton>)v);
            }
            // Dispatcher.Invoke runs the refresh on the page's UI thread, which native controls
            // require.
            Presenter.Page.ContentChanged = () => Dispatcher.Invoke(() =>
            {
                SetSelectedPage();
                ToggleScrollbar();
            });
            // The current page and scroll bar are shown at once, without waiting for a change.
            SetSelectedPage();
            ToggleScrollbar();
        }

        /// <summary>
        /// Each new tab is placed by its index, the item count less one, and adds a column
        /// definition, and a row when it starts one. The third tab (index 2) goes to column
        /// 2 % 2 = 0, row 2 / 2 = 1.
        /// </summary>
        void DisplayTabLayout(VDynamicLayout<VButton> view)
        {
            // Two tabs per row.
            const int COL_NO = 2;

            // The newest tab's button is made here and joined to it.
            var tab = view.Children.LastOrDefault();
            if (tab == null)
                return;
            var button = new IconButton { Margin = GetThickness(5), Width = 85, Height = 48 };
            tab.Attach(button);
            var col = (view.Children.Count - 1) % COL_NO;
            var row = (view.Children.Count - 1) / COL_NO;
            PagesTab.ColumnDefinitions.Add(new ColumnDefinition());
            // A row is added only when the tab's row index has none yet. Index 2 falls in row 1
            // while the grid has one row, so one row is added.
            if (PagesTab.RowDefinitions.Count <= row)
                PagesTab.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var container = new Grid();
            container.Children.Add(button);
            PagesTab.Children.Add(container);

            Grid.SetColumn(container, col);
            Grid.SetRow(container, row);
        }

        void SetSelectedPage()
        {
            if (Presenter.SelectedPage is null)
                PageContent = null;
            else
            {
                // Wait blocks the UI thread until the view is built. If the task faults, Wait
                // throws an AggregateException.
                var contentTask = Presenter.SelectedPage.View();
                contentTask.Wait();
                PageContent = (UserControl)contentTask.Result;
            }
        }
        protected override void ToggleScrollbar()
        {
            // Only content wrapped in a ScrollViewer is changed; any other content is left as it
            // is. Hidden hides the bar but still lets the content scroll.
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
