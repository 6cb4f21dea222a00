using Synotec.Mobile.UI.Objects;
using Synotec.Win.UI.Controls;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Synotec.Mobile.Utils;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Synotec.Mobile.UI
{
    /// <summary>
    /// <para>
    /// Displays a text input dialog box...
    /// </para>
    /// </summary>
    public class VInputDialogBox : VDialog
    {
        private ShellWindow _shell = null;

        private CancellationTokenSource _cancelTask = new CancellationTokenSource();

        private string _Title = "";

        private string _PlaceHolderText = "Text";

        private string _Option0 = "OK";

        private string _Option1 = "Cancel";

        private Action<string> _DialogBoxActionCommand = null;

        private EventThrottler ReportDialogBoxActionViaBridge;



        public void Attach(ShellWindow shell)
        {
            _shell = shell;
        }



        /// <summary>
        /// The arguments are OK text, Cancel text, then placeholder, with the shared
        /// CancellationTokenSource that Dismiss cancels and replaces.
        /// </summary>
        protected override bool ShowNative()
        {
            Task<string> t =
                _shell.ShowDialogTextInput(_Title, Message,
                _Option0, _Option1, _PlaceHolderText, _cancelTask);



            // The handler receives the task's string result on the UI thread that showed the
            // dialog, which counts as closed again. Reading t.Result rethrows any fault from the
            // dialog as an AggregateException.
            t.ContinueWith((a) =>
            {
                IsShowing = false;
                if (_DialogBoxActionCommand != null)
                    _DialogBoxActionCommand(t.Result);
            }, TaskScheduler.FromCurrentSynchronizationContext());



            return true;
        }

        protected override void DismissNative()
        {
            // Cancelling closes the open dialog (null); the next show gets a new source.
            _cancelTask.Cancel();
            _cancelTask = new CancellationTokenSource();
        }



        public override void Detach()
        {
        }



        public string Title
        {
            get
            {
                return _Title;
            }
            set
            {
                _Title = value;
            }
        }

        /// <summary>
        /// Option1 stores _Option0 (default "OK") and Option2 stores _Option1 (default "Cancel").
        /// </summary>
        public string Option1
        {
            get
            {
                return _Option0;
            }
            set
            {
                _Option0 = value;
            }
        }

        public string Option2
        {
            get
            {
                return _Option1;
            }
            set
            {
                _Option1 = value;
            }
        }

        /// <summary>
        /// Stored as _PlaceHolderText and passed as the placeholder argument. The default is
        /// "Text".
        /// </summary>
        public string DefaultValue
        {
            get
            {
                return _PlaceHolderText;
            }
            set
            {
                _PlaceHolderText = value;
            }
        }



        public Action<string> OptionSelected
        {
            get
            {
                return _DialogBoxActionCommand;
            }
            set
            {
                _DialogBoxActionCommand = value;
            }
        }

        /// <summary>
        /// <para>
        /// Invoked when a dialog box button is selected...
        /// </para>
        /// </summary>
        protected void OnOptionSelected(string text)
        {
            OptionSelected?.Invoke(text);
        }
  }
}
