using System.Threading;
using System.Threading.Tasks;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;

namespace Synotec.Win.UI.Controls
{
    /// <summary>
    /// The shell's message and text-input dialogs, on MahApps' dialog manager. Each waits for the
    /// user, or for the given cancellation source.
    /// </summary>
    public static class ShellDialogs
    {
        /// <summary>
        /// Up to three buttons: affirmativeText answers Affirmative, negativeText Negative and
        /// auxiliaryText FirstAuxiliary; cancelling gives Canceled.
        /// </summary>
        public static Task<MessageDialogResult> ShowDialogMulty(this MetroWindow window, string title, string message,
            MessageDialogStyle style, CancellationTokenSource cancel, string auxiliaryText, string negativeText, string affirmativeText)
        {
            var settings = new MetroDialogSettings()
            {
                AffirmativeButtonText = affirmativeText,
                NegativeButtonText = negativeText,
                FirstAuxiliaryButtonText = auxiliaryText,
                CancellationToken = cancel != null ? cancel.Token : CancellationToken.None
            };

            return window.ShowMessageAsync(title, message, style, settings);
        }

        /// <summary>
        /// Returns the entered text, or null when the user cancels. MahApps' input dialog has no
        /// hint text, so placeholderText is not shown.
        /// </summary>
        public static Task<string> ShowDialogTextInput(this MetroWindow window, string title, string message,
            string okText, string cancelText, string placeholderText, CancellationTokenSource cancel)
        {
            var settings = new MetroDialogSettings()
            {
                AffirmativeButtonText = okText,
                NegativeButtonText = cancelText,
                CancellationToken = cancel != null ? cancel.Token : CancellationToken.None
            };

            return window.ShowInputAsync(title, message, settings);
        }
    }
}
