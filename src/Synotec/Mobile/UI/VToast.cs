/*
 * Shows a message as a MahApps flyout taken from the shell's UI builder, with a close button that
 * dismisses it. Attach looks up the flyout, its message TextBlock and the close button. ShowNative
 * closes the other flyouts, fills in the message, size and colours, opens the flyout and, for a
 * positive Duration, schedules a Dismiss. UpdateUI repeats the same layout steps without opening
 * anything, and Detach closes the flyout before dropping the shell references.
 */
using MahApps.Metro;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using WpfColor = System.Windows.Media.Color;
using WpfColors = System.Windows.Media.Colors;

using Synotec.Win.UI.Controls;
using Synotec.Win.UI.Views;
using Synotec.Win.UI;
using Synotec.Win.UI.Utils;

namespace Synotec.Mobile.UI
{
    public class VToast : VDialog
    {
        #region Private Members
        // The flyout slides in at the bottom of the shell, HEIGHT by WIDTH units.
        private const string POSITION = "Bottom";
        private const int HEIGHT = 80;
        private const int WIDTH = 480;

        private ShellWindow _shell;
        private Flyout _flyout;
        private TextBlock tbMessage;
        /// <summary>
        /// Set by ShowNative once the flyout opens. Detach leaves it as it is, so a toast shown
        /// before a Detach is shown again by the next Attach.
        /// </summary>
        private bool _nativeIsShowing;

        private string _bgColor;
        private string _fontColor;
        private int _duration;
        private bool _persistPastDetach;
        #endregion

        #region Properties
        public string BgColor
        {
            get { return _bgColor; }
            set { _bgColor = value; }
        }

        public string FontColor
        {
            get { return _fontColor; }
            set { _fontColor = value; }
        }

        public int Duration
        {
            get { return _duration; }
            set { _duration = value; }
        }

        public bool PersistPastDetach
        {
            get { return _persistPastDetach; }
            set { _persistPastDetach = value; }
        }
        #endregion

        #region Public Methods
        public void Attach(ShellWindow shell)
        {
            _shell = shell;

            if (_shell != null)
            {
                _flyout = (Flyout)_shell.UIBuilder.Views["VToast.Flyout"].UIView;

                tbMessage = _flyout.FindName("tbMessage") as TextBlock;

                // The close button goes through Dismiss(bool), storing the current
                // PersistPastDetach before the base Dismiss runs.
                _shell.UIBuilder.Views["VToast.Flyout.Close"].Clicked = a => Dismiss(PersistPastDetach);



                if (_nativeIsShowing)
                {
                    ShowNative();
                }
            }
        }

        /// <summary>
        /// Closes the toast; persistPastDetach is kept for the next Detach.
        /// </summary>
        public void Dismiss(bool persistPastDetach)
        {
            PersistPastDetach = persistPastDetach;
            Dismiss();
        }
        #endregion

        #region Main Methods
        protected override bool ShowNative()
        {
            if (_flyout != null)
            {
                // Only one flyout stays open: each builder view that is a FlyoutView holding a
                // Flyout other than this toast's is closed first.
                List<IUIView> flyouts = _shell.UIBuilder.GetViewWithChildrenIf(
                    a => a is FlyoutView).ToList();

                foreach (FlyoutView flyout in flyouts)
                {
                    if (flyout.UIView is Flyout)
                    {
                        Flyout fly = flyout.UIView as Flyout;

                        if (fly != _flyout)
                        {
                            fly.IsOpen = false;
                        }
                    }
                }

                tbMessage.Text = Message;

                _flyout.Position = ConvertUtil.ToWindowsPlacement(POSITION);

                // With POSITION "Bottom" the else branch runs; either branch leaves the flyout 480
                // wide and 80 high.
                if (_flyout.Position == MahApps.Metro.Controls.Position.Left ||
                    _flyout.Position == MahApps.Metro.Controls.Position.Right)
                {
                    _flyout.Height = (double)HEIGHT;
                    _flyout.Width = (double)WIDTH;
                }
                else
                {
                    _flyout.Width = (double)WIDTH;
                    _flyout.Height = (double)HEIGHT;
                }

                // An empty colour leaves the brush from an earlier show in place rather than
                // resetting it.
                if (!string.IsNullOrEmpty(_bgColor))
                {
                    _flyout.Background = ConvertUtil.ToWindowsBrush(_bgColor);
                }
                if (!string.IsNullOrEmpty(_fontColor))
                {
                    _flyout.Foreground = ConvertUtil.ToWindowsBrush(_fontColor);
                }



                _flyout.Refresh();
                _flyout.IsOpen = true;

                // The close button is shown here and hidden in DismissNative, so it follows the
                // toast's open state.
                _shell.UIBuilder.Views["VToast.Flyout.Close"].Show();
                

                _nativeIsShowing = true;

                // Duration is in milliseconds: 3000 makes a pool task wait 3 seconds, then Dismiss
                // runs on the synchronization context that was current during ShowNative.
                // ShowNative therefore needs such a context (the UI thread), or
                // FromCurrentSynchronizationContext throws.
                if (_duration > 0)
                {
                    Task.Factory.StartNew(() => Task.Delay(_duration).Wait()
                        ).ContinueWith(a =>
                    {
                        Dismiss();
                    }, TaskScheduler.FromCurrentSynchronizationContext());
                }
            }

            return true;
        }

        protected override void DismissNative()
        {
            if (_flyout != null)
            {
                _flyout.IsOpen = false;
                _shell.UIBuilder.Views["VToast.Flyout.Close"].Hide();
            }
        }

        /// <summary>
        /// Applies Message, size and colours to the flyout whether it is open or closed. It does
        /// not close other flyouts, open this one or start a timer.
        /// </summary>
        public override bool UpdateUI()
        {
            if (_flyout != null)
            {
                tbMessage.Text = Message;

                _flyout.Position = ConvertUtil.ToWindowsPlacement(POSITION);

                if (_flyout.Position == MahApps.Metro.Controls.Position.Left ||
                    _flyout.Position == MahApps.Metro.Controls.Position.Right)
                {
                    _flyout.Height = (double)HEIGHT;
                    _flyout.Width = (double)WIDTH;
                }
                else
                {
                    _flyout.Width = (double)WIDTH;
                    _flyout.Height = (double)HEIGHT;
                }

                if (!string.IsNullOrEmpty(_bgColor))
                {
                    _flyout.Background = ConvertUtil.ToWindowsBrush(_bgColor);
                }
                if (!string.IsNullOrEmpty(_fontColor))
                {
                    _flyout.Foreground = ConvertUtil.ToWindowsBrush(_fontColor);
                }
            }

            return true;
        }

        public override void Detach()
        {
            IsShowing = false;
            // DismissNative must run before the references are cleared, since it does nothing once
            // _flyout is null.
            DismissNative();

            _shell = null;
            _flyout = null;
        }
        #endregion
    }
}
