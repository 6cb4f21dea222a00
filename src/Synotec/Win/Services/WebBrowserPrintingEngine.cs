using System;
using System.Windows.Controls;

namespace Synotec.Win.Services
{
    /// <summary>
    /// Prints the page loaded in a WPF WebBrowser through the browser's own print command, which
    /// shows the system print dialog. PrintingFinished follows once the dialog is closed.
    /// </summary>
    public class WebBrowserPrintingEngine
    {
        private readonly WebBrowser _browser;

        public WebBrowserPrintingEngine(WebBrowser browser)
        {
            _browser = browser;
        }

        public event EventHandler PrintingFinished;

        /// <summary>
        /// True while a print is under way.
        /// </summary>
        public bool IsBusy { get; private set; }

        public void Print()
        {
            IsBusy = true;
            try
            {
                // The loaded HTML document (an MSHTML document object); its print command runs the
                // dialog and returns when the user has printed or cancelled.
                dynamic document = _browser.Document;
                document.execCommand("Print", true, null);
            }
            finally
            {
                IsBusy = false;
                PrintingFinished?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Frees the engine. The print dialog is modal, so a print already handed to the system
        /// cannot be recalled from here.
        /// </summary>
        public void Stop()
        {
            IsBusy = false;
        }
    }
}
