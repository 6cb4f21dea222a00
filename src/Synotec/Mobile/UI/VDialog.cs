/*
 * Tracks whether a dialog is on screen and guards the native show and dismiss steps that
 * subclasses supply. Show calls ShowNative only while no dialog is showing. IsShowing turns true
 * only when ShowNative reports success. Dismiss calls DismissNative only while showing, then
 * clears the flag.
 */
using Synotec.Mobile.UI.Objects;
using MahApps.Metro.Controls.Dialogs;
using System.Runtime.CompilerServices;

namespace Synotec.Mobile.UI
{
    public abstract class VDialog : VElement
    {
        private bool _IsShowing = false;

        private string _Message = "Message";

        protected abstract bool ShowNative();

        protected abstract void DismissNative();

        /// <summary>
        /// Dialogs take no native calls by method name, so every such call reports as unhandled.
        /// </summary>
        protected override bool CallNative(object[] parameters, [CallerMemberName] string methodName = "")
        {
            return false;
        }

        public bool IsShowing
        {
            get
            {
                return _IsShowing;
            }
            protected set
            {
                _IsShowing = value;
            }
        }

        public string Message
        {
            get
            {
                return _Message;
            }
            set
            {
                _Message = value;
            }
        }



        /// <summary>
        /// Returns false when the dialog is already showing or the native show fails.
        /// </summary>
        public bool Show()
        {
            bool result = false;

            //if dialog isn't already showing...
            if (IsShowing == false)
            {
                result = ShowNative();

                if (result == false)
                    return result;

                IsShowing = true;

                return result;
            }

            return result;
        }



        public void Dismiss()
        {
            //if dialog is showing...
            if (IsShowing == true)
                DismissNative();

            // Cleared even when nothing was showing, so calling Dismiss twice does no harm.
            IsShowing = false;
        }
    }
}
