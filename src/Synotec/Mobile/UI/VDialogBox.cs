/*
 * Shows a message dialog with three buttons through the shell window and reports the pressed
 * button as an option index to OptionSelected. Attach must supply the shell before Show, because
 * ShowNative calls the shell directly. The dialog result arrives in a continuation, which clears
 * IsShowing and maps the result through GetOption. Dismiss cancels the shared token source, which
 * closes the dialog as Canceled, and that result is then reported as option 2.
 */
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
    public class VDialogBox : VDialog
    {
        private ShellWindow _shell = null;

        /// <summary>
        /// Replaced after each dismiss, so a cancelled source is never passed to a later dialog.
        /// </summary>
        private CancellationTokenSource _cancelTask = new CancellationTokenSource();

        private string _Title = "";

        private string _Option0 = "OK";

        private string _Option1 = "";

        private string _Option2 = "";

        /// <summary>
        /// Receives 0, 1 or 2 from GetOption.
        /// </summary>
        private Action<int> _DialogBoxActionCommand = null;

        private EventThrottler ReportDialogBoxActionViaBridge;



        public void Attach(ShellWindow shell)
        {
            _shell = shell;
        }



        protected override bool ShowNative()
        {
            Task<MessageDialogResult> t =
                _shell.ShowDialogMulty(_Title, Message,
                MessageDialogStyle.AffirmativeAndNegativeAndSingleAuxiliary, _cancelTask, _Option2, _Option1, _Option0);



            // No continuation options are given, so this runs even when the task faults; it runs
            // on the UI thread that showed the dialog, and the dialog counts as closed again.
            // t.Result rethrows the fault wrapped in an AggregateException.
            t.ContinueWith((a) =>
            {
                IsShowing = false;
                OnOptionSelected(GetOption(t.Result));
            }, TaskScheduler.FromCurrentSynchronizationContext());



            // Returns before the user answers, so IsShowing stays true until the continuation
            // clears it.
            return true;
        }

        /// <summary>
        /// Affirmative maps to 0 and Negative to 1. Canceled and FirstAuxiliary both map to 2, so a
        /// dismissed dialog looks like a press of the third button. Any other result stays at 0.
        /// </summary>
        private int GetOption(MessageDialogResult result)
        {
            int choice = 0;

            switch (result)
            {
                case MessageDialogResult.Canceled:
                    choice = 2;
                    break;

                //OK clicked...
                case MessageDialogResult.Affirmative:
                    choice = 0;
                    break;

                //Save clicked
                case MessageDialogResult.Negative:
                    choice = 1;
                    break;

                case MessageDialogResult.FirstAuxiliary:
                    choice = 2;
                    break;
            }

            return choice;
        }

        protected override void DismissNative()
        {
            // Cancelling closes the open dialog (as Canceled); the next show gets a new source.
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
        /// The public names count from 1 and the fields from 0: Option1 holds _Option0 (default
        /// "OK"), Option2 holds _Option1, and Option3 holds _Option2.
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

        public string Option3
        {
            get
            {
                return _Option2;
            }
            set
            {
                _Option2 = value;
            }
        }



        public Action<int> OptionSelected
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
        public void OnOptionSelected(int option)
        {
            // With no callback set, the selection is dropped.
            OptionSelected?.Invoke(option);
        }
    }
}
