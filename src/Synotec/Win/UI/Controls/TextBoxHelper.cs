using System.Windows.Controls;

namespace Synotec.Win.UI.Controls
{
    public static class TextBoxHelper
    {
        /// <summary>
        /// Replaces the text box's text without removing a binding on Text.
        /// </summary>
        public static void SetValue(TextBox textBox, string value)
        {
            textBox.SetCurrentValue(TextBox.TextProperty, value);
        }
    }
}
