using Synotec.Mobile.Local;
using Synotec.Mobile.Presenters.FormWidgets;

namespace Synotec.Mobile.UI
{
    /// <summary>
    /// Shows a message under a form widget (in its help text).
    /// </summary>
    public static class VErrorMessage
    {
        public static void Error(FormVWidget widget, string message)
        {
            if (widget?.HelpText != null)
                widget.HelpText.Text = Localisations.UpdateText(widget, message);
        }
    }
}
