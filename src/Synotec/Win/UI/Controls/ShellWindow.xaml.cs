using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using Synotec.Win.Utils;
using MahApps.Metro.Controls;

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
        /// shouldHideOnClose must not be null; it is invoked on the first close only.
        /// </summary>
        public ShellWindow(System.Func<bool> shouldHideOnClose) {
            this.InitializeComponent();
            this._shouldHideOnCloseFunc = shouldHideOnClose;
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

            this._isClosed = true;
        }

        private void PageFrame_Navigated(object sender, NavigationEventArgs e) {

        }

        public void PushPage(System.Windows.Controls.Page page) {
            this.PageFrame.Navigate(page);
        }

        /// <summary>
        /// RemoveBackEntry drops only the newest journal entry.
        /// </summary>
        public void PopAllPages() {
            this.PageFrame.RemoveBackEntry();
        }

        /// <summary>
        /// Frame.GoBack throws InvalidOperationException when there is no back entry.
        /// </summary>
        public void PopPage() {
            this.PageFrame.GoBack();
        }
    }
}
