using System;
using Synotec.Mobile.UI;
using Synotec.Mobile.Models;
using Synotec.Common;
using Synotec.Resources;

namespace Synotec.Mobile.Presenters
{
    public class PrintVPage : VPage
    {
        public VHtmlPrinter HtmlPrinter { get; set; }
    }

    /// <summary>
    /// Prints the generated HTML template when the page is initialised.
    /// </summary>
    public class FormEntryPrintPR : PagePresenterBase<FormEntry, PrintVPage>
    {
        #region Properties
        public string JobName { get; set; }
        public string GeneratedTemplate { get; set; }

        private bool _isInit { get; set; }
        #endregion

        protected override void InitialiseModel(object[] parameters)
        {
            // parameters[0] must be a string or the cast throws. With no parameters,
            // GeneratedTemplate stays null.
            if (parameters != null && parameters.Length != 0)
                this.GeneratedTemplate = (string)parameters[0];
        }

        protected override void InitialisePage()
        {
            // work directly with the native web view to make sure the interface has been built
            if (Page.HtmlPrinter.NativeWebView == null)
                Page.HtmlPrinter.BuildInterface();

            this.JobName = ApplicationModel.AppName + " " + Strings.Print;

            _ = Synotec.Mobile.Device.ThreadingHelper.StartAndAwaitBackgroundTask(() =>
            {              
                // Temp files are deleted before the new content is stored, so only this job's file
                // remains.
                Device.TempFileManager.DeleteAllTempFiles();

                Device.TempFileManager.StoreHtmlContent(this.JobName, this.GeneratedTemplate);
                Device.TempFileManager.FileStoredHtmlContentSaved += (fname) =>
                {
                    // The timestamp is set just before Print. OnResume treats a non-null value as
                    // a print that has been started.
                    ApplicationModel.HtmlPrintStarted = DateTimeOffset.Now;
                    Page.HtmlPrinter.Print(Device.TempFileManager.RetrieveStoredHtmlContent(fname), this.JobName);
                };
            });

        }

        #region PagePresenterBase overrides
        public override void OnResume()
        {
            // Logs Printed once, then clears the flag so later resumes do not log again.
            if (ApplicationModel.HtmlPrintStarted != null)
            {
                this.LogAction(ApplicationModel.Logons.LogAction.Printed);
                ApplicationModel.HtmlPrintStarted = null;
            } 
        }
        #endregion
    }
}
