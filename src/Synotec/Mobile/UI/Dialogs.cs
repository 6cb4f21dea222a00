/*
 * Shows a modal alert, with its message, title and an OK button, through WPF's MessageBox.
 */
using System.Windows;

namespace Synotec.Mobile
{
    public static class Dialogs
    {
        public static void ShowAlert(string message, string title, string button)
        {
            MessageBox.Show(message, title, MessageBoxButton.OK);
        }
    }
}
