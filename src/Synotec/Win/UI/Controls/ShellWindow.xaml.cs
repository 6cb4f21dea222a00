using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using Synotec.Common;
using Synotec.Mobile.UI;
using Synotec.Win.Utils;
using Synotec.Win.UI.Views;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;

namespace Synotec.Win.UI.Controls {
    /// <summary>
    /// Interaction logic for ShellWindow.xaml
    /// </summary>
    public partial class ShellWindow : MetroWindow {
        /// <summary>
        /// Set after the first Closing whether or not the window hid, so the second close request
        /// always goes through.
        /// </summary>
        private bool _isClosed;
        private System.Func<bool> _shouldHideOnCloseFunc;

        /// <summary>
        /// The nav bar each pushed page came with, shown again when back returns to that page.
        /// </summary>
        private readonly Dictionary<Page, VNavBar> _pageNavBars = new Dictionary<Page, VNavBar>();
        private VNavBar _lastNavBar;
        private bool _dropBackStackOnNavigated;
        private bool _dropReplacedPageOnNavigated;
        private bool _popping;

        private ProgressDialogController _normalDialog;

        /// <summary>
        /// The shell's named parts the V* wrappers reach: "VToast.Flyout" (the toast flyout) and
        /// "VToast.Flyout.Close" (its close button).
        /// </summary>
        public UIBuilder UIBuilder { get; private set; }

        /// <summary>
        /// shouldHideOnClose must not be null; it is invoked on the first close only.
        /// </summary>
        public ShellWindow(System.Func<bool> shouldHideOnClose) {
            this.InitializeComponent();
            this._shouldHideOnCloseFunc = shouldHideOnClose;

            this.UIBuilder = new UIBuilder();
            this.UIBuilder.Add(new FlyoutView("VToast.Flyout", this.ToastFlyout,
                new ElementView("VToast.Flyout.Close", this.ToastClose)));
        }

        public void SetWindowColor(Color titleColor) {
            this.WindowTitleBrush = new SolidColorBrush(titleColor);
        }

        private void TitleBar_MouseLeftButtonUp(object sender, RoutedEventArgs e) {
        }

        private void WindowClosing(object sender, CancelEventArgs e) {
            if (this._isClosed == false) {
                if (this._shouldHideOnCloseFunc()) {
                    e.Cancel = true;//ignore close and hide instead
                    this.Hide();
                }
            }

            // A close that goes through stops the program's background work (camera scans).
            if (e.Cancel == false) {
                ExecutionChecker.IsAborting = true;
            }

            this._isClosed = true;
        }

        /// <summary>
        /// Back or forward in the frame's own journal (Backspace, Alt+Left, the mouse's back
        /// button) is stopped: back taps the shown page's own Back button, whose screen leaves
        /// as it does (a form asks first), when the page shows one.
        /// </summary>
        private void PageFrame_Navigating(object sender, NavigatingCancelEventArgs e) {
            if (this._popping || (e.NavigationMode != NavigationMode.Back && e.NavigationMode != NavigationMode.Forward)) {
                return;
            }
            e.Cancel = true;
            Page current = this.PageFrame.Content as Page;
            VNavBar navBar;
            if (e.NavigationMode == NavigationMode.Back && current != null && this._pageNavBars.TryGetValue(current, out navBar) && navBar.BackBtn != null && navBar.BackBtn.Visible) {
                this.Dispatcher.BeginInvoke((Action)(() => navBar.BackBtn.FireTapped()));
            }
        }

        private void PageFrame_Navigated(object sender, NavigationEventArgs e) {
            if (this._dropBackStackOnNavigated) {
                this._dropBackStackOnNavigated = false;
                this.DropBackStack();
            }
            if (this._dropReplacedPageOnNavigated) {
                this._dropReplacedPageOnNavigated = false;
                if (this.PageFrame.CanGoBack) {
                    this.PageFrame.RemoveBackEntry();
                }
            }

            // Back (or forward) shows the nav bar the page came with.
            Page page = e.Content as Page;
            VNavBar navBar;
            if (page != null && this._pageNavBars.TryGetValue(page, out navBar)) {
                this.ApplyNavBar(navBar);
            }
        }

        /// <summary>
        /// Shows the page in the frame, with the nav bar its V-page handed to ShowNavBar before.
        /// </summary>
        public void PushPage(System.Windows.Controls.Page page) {
            if (page != null && this._lastNavBar != null) {
                this._pageNavBars[page] = this._lastNavBar;
            }
            this.PageFrame.Navigate(page);
        }

        /// <summary>
        /// Shows the page in place of the current one: once it is shown, back no longer returns
        /// to the page it replaced.
        /// </summary>
        public void ReplacePage(System.Windows.Controls.Page page) {
            Page current = this.PageFrame.Content as Page;
            if (current != null) {
                this._pageNavBars.Remove(current);
                this._dropReplacedPageOnNavigated = true;
            }
            this.PushPage(page);
        }

        /// <summary>
        /// Drops every page behind the current one; the next pushed page starts a new stack, so
        /// back cannot return to the pages shown before.
        /// </summary>
        public void PopAllPages() {
            this.DropBackStack();
            this._dropBackStackOnNavigated = true;
        }

        /// <summary>
        /// Frame.GoBack throws InvalidOperationException when there is no back entry.
        /// </summary>
        public void PopPage() {
            Page current = this.PageFrame.Content as Page;
            this._popping = true;
            this.PageFrame.GoBack();
            this._popping = false;
            if (current != null) {
                this._pageNavBars.Remove(current);
            }
        }

        public bool CanPopPage {
            get { return this.PageFrame.CanGoBack; }
        }

        private void DropBackStack() {
            while (this.PageFrame.CanGoBack) {
                this.PageFrame.RemoveBackEntry();
            }

            // Only the page on show keeps its nav bar.
            Page current = this.PageFrame.Content as Page;
            VNavBar currentBar = null;
            if (current != null) {
                this._pageNavBars.TryGetValue(current, out currentBar);
            }
            this._pageNavBars.Clear();
            if (currentBar != null) {
                this._pageNavBars[current] = currentBar;
            }
        }

        /// <summary>
        /// Shows a page's V nav bar in the shell: its title, title image and buttons.
        /// </summary>
        public void ShowNavBar(VNavBar navBar) {
            this._lastNavBar = navBar;
            this.ApplyNavBar(navBar);
        }

        private void ApplyNavBar(VNavBar navBar) {
            this.NavLeftButtonItems.Children.Clear();
            this.NavRightButtonItems.Children.Clear();

            if (navBar == null) {
                this.NavBar.Visibility = Visibility.Collapsed;
                this.NavTitle.Text = string.Empty;
                this.NavImage.Source = null;
                return;
            }

            this.NavBar.Visibility = Visibility.Visible;
            navBar.Attach((FrameworkElement)this.NavBar);
            if (navBar.Title != null) {
                navBar.Title.Attach(this.NavTitle);
            }
            if (navBar.TitleImage != null) {
                navBar.TitleImage.Attach(this.NavImage);
            }

            this.AddNavButton(this.NavLeftButtonItems, navBar.BackBtn);
            this.AddNavButton(this.NavLeftButtonItems, navBar.LeftBtn0);
            this.AddNavButton(this.NavRightButtonItems, navBar.RightBtn0);
            this.AddNavButton(this.NavRightButtonItems, navBar.RightBtn1);

            // Applies the bar's visibility, title text and button states to the parts just joined.
            navBar.UpdateUI();
        }

        private void AddNavButton(Panel items, VButton button) {
            if (button == null) {
                return;
            }

            IconButton native = new IconButton();
            items.Children.Add(native);
            button.Attach(native);
        }

        /// <summary>
        /// The shell's one busy dialog. It opens on ShowLoadingDialog and closes through the
        /// controller's CloseAsync, as often as needed.
        /// </summary>
        public Task<ProgressDialogController> GetNormalDialogAsync() {
            return this.Dispatcher.InvokeAsync(() => {
                if (this._normalDialog == null) {
                    this._normalDialog = new ProgressDialogController(this);
                }
                return this._normalDialog;
            }).Task;
        }

        /// <summary>
        /// Opens the busy dialog GetNormalDialogAsync handed out.
        /// </summary>
        public void ShowLoadingDialog() {
            this.Dispatcher.InvokeAsync(() => {
                if (this._normalDialog != null) {
                    this._normalDialog.ShowAsync();
                }
            });
        }
    }
}
