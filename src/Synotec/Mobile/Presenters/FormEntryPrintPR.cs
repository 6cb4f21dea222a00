using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Synotec.Mobile.UI;
using Synotec.Mobile.Models;
using Synotec.Mobile.Workers;
using Synotec.Common;
using Synotec.Common.Utils;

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
        /// <summary>
        /// When the print last started; a resume after it logs the print once.
        /// </summary>
        private DateTimeOffset? _htmlPrintStarted;
        /// <summary>
        /// Where the filled template is written for the printer: the entry's template.html, or a
        /// temporary file for a history entry.
        /// </summary>
        public string GeneratedTemplatePath { get; private set; }
        /// <summary>
        /// The print has been started (the printer loads the template itself).
        /// </summary>
        public bool PrintStarted => _htmlPrintStarted != null;
        #endregion

        protected override void InitialiseModel(object[] parameters)
        {
            // The first parameter is the generated template itself, or the form entry (or its
            // id) or history entry whose answers fill the template.
            var param = parameters != null && parameters.Length != 0 ? parameters[0] : null;
            if (param is Guid)
                param = FormEntry.Get((Guid)param) ?? (object)HistoryEntry.Get((Guid)param);
            var template = ReadTemplate();
            if (param is string)
                this.GeneratedTemplate = (string)param;
            else if (param is FormEntry entry)
            {
                Model = entry;
                GeneratedTemplatePath = entry.GennedTemplatePath;
                GeneratedTemplate = FillTemplate(template, entry.FormScreen?.Name ?? entry.DisplayTitle, entry.FormScreen?.VersionNo ?? 0,
                    entry.StartTime, entry.CompleteTime, entry.Answers);
            }
            else if (param is HistoryEntry hist)
            {
                GeneratedTemplate = FillTemplate(template, hist.FormName, hist.FormVersion, hist.StartTime, hist.CompleteTime, hist.Answers ?? HistoryEntryPR.ReadAnswers(hist));
            }
            GeneratedTemplatePath = GeneratedTemplatePath ?? Path.Combine(Path.GetTempPath(), "FormEntryPrint-" + Guid.NewGuid().ToString("N") + ".html");
            Page = new PrintVPage { HtmlPrinter = new VHtmlPrinter() };
        }

        /// <summary>
        /// The print template (FormEntryPrint.html) shipped with the program.
        /// </summary>
        public static string ReadTemplate()
        {
            using (var stream = typeof(FormEntryPrintPR).Assembly.GetManifestResourceStream(typeof(FormEntryPrintPR).Namespace + ".FormEntryPrint.html"))
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }

        /// <summary>
        /// The template with its fields filled: provider, form name and version, who completed
        /// it and when, and one row per answer (groups' answers in order, irrelevant ones left out).
        /// </summary>
        public static string FillTemplate(string template, string formName, int formVersion, DateTime startTime, DateTime completeTime, List<FormAnswer> answers)
        {
            var formatter = new DisplayDateTimeFormatter();
            var rows = new StringBuilder();
            foreach (var answer in Flatten(answers).Where(a => a.Irrelevant != true))
                rows.AppendLine("<tr><th>" + WebUtility.HtmlEncode(answer.QuestionText ?? answer.Name) + "</th><td>" + WebUtility.HtmlEncode(answer.GetAnswerText(formatter)) + "</td></tr>");
            var user = AppConfig.User;
            return template
                .Replace("{{JobName}}", WebUtility.HtmlEncode(formName))
                .Replace("{{ProviderName}}", WebUtility.HtmlEncode(Synotec.Context.ReStore.XPlatUtils.PersistentValues.CurrentProvider?.Name))
                .Replace("{{FormName}}", WebUtility.HtmlEncode(formName))
                .Replace("{{FormVersion}}", "v" + formVersion)
                .Replace("{{CompletedBy}}", WebUtility.HtmlEncode(user == null ? "" : user.FirstName + " " + user.LastName))
                .Replace("{{StartedAt}}", formatter.ToShortDateTime(startTime, false))
                .Replace("{{CompletedAt}}", completeTime == DateTime.MinValue ? "" : formatter.ToShortDateTime(completeTime, false))
                .Replace("{{Answers}}", rows.ToString());
        }

        internal static IEnumerable<FormAnswer> Flatten(List<FormAnswer> answers)
        {
            foreach (var a in answers ?? new List<FormAnswer>())
            {
                if (a.Answers == null || FormElementTypeUtility.FormSelectAllTypes.Contains(a.Type))
                    yield return a;
                else
                    foreach (var inner in Flatten(a.Answers))
                        yield return inner;
            }
        }

        protected override void InitialisePage()
        {
            this.JobName = AppConfig.AppName + " " + AppStrings.Current.Print;

            _ = System.Threading.Tasks.Task.Run(() =>
            {              
                // The template is written to its file, which the printer loads and prints.
                File.WriteAllText(GeneratedTemplatePath, this.GeneratedTemplate ?? "");
            }).ContinueWith(t => ScreenRun(() =>
                {
                    // The timestamp is set just before Print. OnResume treats a non-null value as
                    // a print that has been started.
                    _htmlPrintStarted = DateTimeOffset.Now;
                    Page.HtmlPrinter.JobName = this.JobName;
                    Page.HtmlPrinter.GeneratedTemplate = this.GeneratedTemplate;
                    Page.HtmlPrinter.GeneratedTemplatePath = GeneratedTemplatePath;
                    Page.HtmlPrinter.Print();
                }));

        }

        #region PagePresenterBase overrides
        public override void OnResume()
        {
            base.OnResume();
            // Logs Printed once, then clears the flag so later resumes do not log again.
            if (_htmlPrintStarted != null)
            {
                LogProvider.WriteLine(JobName + ": printed, started " + _htmlPrintStarted);
                _htmlPrintStarted = null;
            } 
        }
        #endregion
    }
}
