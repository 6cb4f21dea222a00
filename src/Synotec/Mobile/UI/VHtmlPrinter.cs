/*
 * Prints an HTML page through a WPF WebBrowser. Print navigates the browser to
 * GeneratedTemplatePath, and when the page has loaded, WebPage_LoadCompleted hands the browser to
 * a WebBrowserPrintingEngine and shows the page's loading indicator titled with JobName. It then
 * starts a background thread that polls the shared _IsPrinting flag. The flag is set just before
 * printing and cleared by PrintingFinished, by a cancel or by an exception from Print. When the
 * flag clears, the thread dismisses the indicator on the UI thread and raises PrintOccured;
 * CancelOccured and ErrorOccurred report a cancel or a failure first.
 */
using Synotec.Common;
using Synotec.Win.Services;
using Synotec.Win.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using Synotec.Common.Utils;
using System.Runtime.CompilerServices;
using System.Windows.Navigation;
using System.Windows.Markup;
using System.Threading;

namespace Synotec.Mobile.UI
{
    public class VHtmlPrinter : VVisualElement
    {
        WebBrowser _WebBrowser;
        /// <summary>
        /// Defaults to a file named template.html directly under the application root, joined with
        /// the platform's directory separator.
        /// </summary>
        string _GeneratedTemplatePath = AppConfig.FileSystem.AppRoot + (System.IO.Path.DirectorySeparatorChar + "template.html");
        public string GeneratedTemplatePath
        {
            get { return _GeneratedTemplatePath; }
            set { _GeneratedTemplatePath = value; }
        }
        string _GeneratedTemplate;
        public string GeneratedTemplate
        {
            get { return _GeneratedTemplate; }
            set { _GeneratedTemplate = value; }
        }
        string _JobName;
        public string JobName
        {
            get { return _JobName; }
            set { _JobName = value; }
        }

        /// <summary>
        /// Shared by the UI thread, which sets and clears it, and the watcher thread started in
        /// WebPage_LoadCompleted, which keeps waiting while it is true.
        /// </summary>
        bool _IsPrinting = false;
        bool IsPrinting
        {
            get { return _IsPrinting; }
            set { _IsPrinting = value; }
        }

        Action _CancelOccured;
        public Action CancelOccured
        {
            get { return _CancelOccured; }
            set { _CancelOccured = value; }
        }
        public void OnCancelOccured()
        {
            InvokeActionIfExists(CancelOccured);
        }

        Action _PrintOccured;
        public Action PrintOccured
        {
            get { return _PrintOccured; }
            set { _PrintOccured = value; }
        }
        public void OnPrintOccured()
        {
            InvokeActionIfExists(PrintOccured);
        }

        Action<string> _ErrorOccurred;
        public Action<string> ErrorOccurred
        {
            get { return _ErrorOccurred; }
            set { _ErrorOccurred = value; }
        }
        public void OnErrorOccurred(string message)
        {
            InvokeActionIfExists(ErrorOccurred, message);
        }
        public void Print()
        {
            _WebBrowser = (WebBrowser)ToNative();
            // Removing the handler before adding it keeps exactly one subscription however often
            // Print is called, so one page load starts one print.
            _WebBrowser.LoadCompleted -= WebPage_LoadCompleted;
            _WebBrowser.LoadCompleted += WebPage_LoadCompleted;
            // Printing itself waits for LoadCompleted, because the engine needs the page fully
            // loaded in the browser.
            _WebBrowser.Navigate(GeneratedTemplatePath);
        }
        public VHtmlPrinter()
        {
            // The browser is created with the element, and the element becomes its data context.
            NativeElement = new WebBrowser();
            NativeElement.AttachVElement(this);

            var ww = (WebBrowser)NativeElement;
            ww.Margin = new Thickness(0);

        }
        public override void Attach(FrameworkElement element)
        {
            NativeElement = element;
            // The cast throws InvalidCastException if the element passed in is not a WebBrowser.
            var n = (WebBrowser)NativeElement;

        }
        #region Events

        private void WebPage_LoadCompleted(object sender, NavigationEventArgs e)
        {
            var engine = new WebBrowserPrintingEngine(_WebBrowser);

            Action<string> PrintError = (exc) => { OnErrorOccurred(exc); };

            // Runs on the watcher thread (see the loop below): it clears the flag so the loop
            // ends, stops the engine and reports the cancel.
            Action cancel = () =>
            {
                _IsPrinting = false;
                engine.Stop();
                OnCancelOccured();
            };
            // The page's busy dialog shows the job while it prints; the user may close it.
            var progressView = Page.LoadingIndicator;
            progressView.Title = JobName;
            progressView.CanUserCancel = true;
            progressView.Show();


            // Waits until _IsPrinting goes false, through finish, cancel or a Print exception,
            // checking every 100 ms. The user closing the busy dialog is a cancel.
            var thr = new Thread(() =>
            {
                while (_IsPrinting)
                {
                    // The indicator disappearing while the flag is still true is treated as the
                    // user cancelling.
                    if (progressView.IsShowing == false) cancel();
                    Thread.Sleep(100);
                }
                // Dismiss is queued to the UI thread because the indicator is a UI object.
                // PrintOccured is then raised on the watcher thread, whether the wait ended by
                // finishing, cancelling or an error.
                AppConfig.Context.QueueOnUiThread(() => { progressView.Dismiss(); });
                OnPrintOccured();
            });
            // Nothing is started while the engine reports it is busy.
            if (engine.IsBusy == false)
            {
                // The flag is set before the thread starts, so the loop's first check does not
                // find it false and exit at once.
                _IsPrinting = true;
                thr.Start();
                try
                {
                    // The handler is subscribed before Print so that a finish raised during the
                    // call is not missed.
                    engine.PrintingFinished += engine_PrintingFinished;
                    engine.Print();
                }
                catch (Exception exc)
                {
                    // Clearing the flag lets the watcher exit and dismiss the indicator before the
                    // error message is reported.
                    _IsPrinting = false;
                    PrintError(exc.Message);
                }
            }
        }

        #endregion
        void engine_PrintingFinished(object sender, EventArgs e)
        {
            _IsPrinting = false;
        }

        /// <summary>
        /// Only "Print" is dispatched; any other name does nothing and still returns true.
        /// </summary>
        protected override bool CallNative(object[] parameters, [CallerMemberName] string methodName = "")
        {
            switch (methodName)
            {
                case "Print":
                    Print();
                    break;
            }
            return true;
        }

        public override void Detach()
        {
            // The browser is hidden only when a data context is present.
            if (GetDataContext() != null)
            {
                ((WebBrowser)this.ToNative()).Visibility = Visibility.Collapsed;
            }

        }

    }
}
