using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;

using WpfColor = System.Windows.Media.Color;
using WpfColors = System.Windows.Media.Colors;

using Synotec.Win.UI.Controls;
using Synotec.Win.UI.Views;
using Synotec.Win.UI;

namespace Synotec.Mobile.UI
{
    /// <summary>
    /// Shows the dialog model as a MahApps progress dialog. The shell supplies the dialog
    /// controller asynchronously, so it can be null for a while after Attach.
    /// </summary>
    public class VLoadingIndicator : VDialog
    {
        #region Private Members
        private ShellWindow _shell;
        private ProgressDialogController _normalDialog;

        private bool _nativeIsShowing;

        private string _title;
        private bool _canUserCancel;
        #endregion

        #region Properties
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        public bool CanUserCancel
        {
            get { return _canUserCancel; }
            set { _canUserCancel = value; }
        }
        #endregion

        #region Public Methods
        public void Attach(ShellWindow shell)
        {
            _shell = shell;

            if (_shell != null)
            {
                // Once the controller arrives, the dialog is shown again if the native side is
                // already marked as showing; a controller that is ready arrives at once, on this
                // thread. Reading Result rethrows if the fetch task faulted.
                _shell.GetNormalDialogAsync().ContinueWith(a =>
                {
                    _normalDialog = a.Result;

                    if (_nativeIsShowing)
                    {
                        ShowNative();
                    }
                }, System.Threading.Tasks.TaskContinuationOptions.ExecuteSynchronously);
            }
        }
        #endregion

        #region Main Methods
        private void ShowLoadingDialog()
        {
            _shell.ShowLoadingDialog();
        }

        protected override bool ShowNative()
        {
            if (_normalDialog != null)
            {
                _normalDialog.SetTitle(_title ?? Message);
                _normalDialog.SetCancelable(_canUserCancel);
                // Every ShowNative call adds another Closed handler. A dialog the user closes
                // clears both flags.
                _normalDialog.Closed += (a, b) =>
                {
                    _nativeIsShowing = false;
                    IsShowing = false;
                };
                ShowLoadingDialog();
            }

            _nativeIsShowing = true;

            // Returns true even when no controller exists yet, and nothing is shown in that case.
            return true;
        }

        protected override void DismissNative()
        {
            _nativeIsShowing = false;

            if (_normalDialog != null)
            {
                // CloseAsync is not awaited.
                _normalDialog.CloseAsync();
            }
        }

        /// <summary>
        /// Pushes only the title (the message when no title is set) and cancelability, and does
        /// nothing before the controller exists.
        /// </summary>
        public override bool UpdateUI()
        {
            if (_normalDialog != null)
            {
                _normalDialog.SetTitle(_title ?? Message);
                _normalDialog.SetCancelable(_canUserCancel);
            }

            return true;
        }

        public override void Detach()
        {
            IsShowing = false;
            DismissNative();

            _shell = null;
            _normalDialog = null;
        }
        #endregion
    }
}
