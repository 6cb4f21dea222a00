using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Synotec.Common;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile;
using Synotec.Mobile.Abstraction;
using Synotec.Mobile.Models;
using Synotec.Mobile.Presenters;
using Synotec.Mobile.Workers;
using Tests.UI;
using TorriTia.Core.Model.Data;
using Xunit;

namespace Tests.Forms
{
    /// <summary>
    /// Saved entries and history as the navigation reaches them: the built-in screens, a task
    /// activity's draft opened again or restarted, a task activity's form left, and the print of
    /// a history entry.
    /// </summary>
    [Collection("Store")]
    public class EntryHistoryTests : NavigationTest
    {
        private const string Note = @"<h:html xmlns=""http://www.w3.org/2002/xforms"" xmlns:h=""http://www.w3.org/1999/xhtml"">
  <h:head><h:title>Note</h:title></h:head>
  <model>
    <instance><data id=""note""><remark/><meta><instanceID/></meta></data></instance>
    <bind nodeset=""/data/remark"" type=""string""/>
    <bind nodeset=""/data/meta/instanceID"" type=""string""/>
  </model>
  <h:body>
    <input ref=""/data/remark""><label>Remark</label></input>
  </h:body>
</h:html>";

        private static FormScreen AddForm()
        {
            var screen = Screen.FromDownload(new ScreenData { Id = Guid.NewGuid(), ScreenKey = Guid.NewGuid(), ScreenType = ScreenType.Form, Name = "Note", VersionNo = 1, ProviderId = 7, ConfigJsv = "{Design:{TemplateName:Note}}" },
                Transfer.PRIORITY_BG_NORMAL).To<FormScreen>();
            File.WriteAllText(screen.GetFilePath(screen.AppTemplatePath), Note);
            return screen;
        }

        /// <summary>
        /// The form presenter the navigation was last asked to show, with its remark answered.
        /// </summary>
        private FormPR ShownForm(string remark)
        {
            Assert.Equal(AppView.Form, nav.Last);
            var pr = (FormPR)nav.Shown.Last().Item2[0];
            Assert.Null(pr.Answer(FormFillTests.Question(pr, "remark"), new StringData(remark)));
            return pr;
        }

        /// <summary>
        /// The form's upload button: the entry is completed.
        /// </summary>
        private static void Complete(FormPR pr)
        {
            typeof(FormPR).GetMethod("Complete", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(pr, new object[] { false });
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TaskActivityDraft_ReopenedOrRestartedAndCompleted_IsTheActivitysOutcome(bool restart)
        {
            var screen = AddForm();
            var activity = new TaskActivity { TaskId = Guid.NewGuid(), SeqNo = 1, ActivityType = TaskActivityType.FillOutForm, Completed = false };
            activity.Create();

            // Started from the task, saved as a draft and left.
            Assert.Null(nav.OpenForm(screen.ScreenKey, null, activity));
            var draft = ShownForm("half done");
            using (var saver = new FormSaveToDisk())
                Assert.Equal(FormSaveToDisk.SAVED, saver.SaveForm(draft, false));
            var entryId = draft.ActiveEntry.Id;
            Assert.Equal(Guid.Empty, TaskActivity.Get(activity.TaskId, 1).OutcomeId);

            // Opened again (or restarted) from the saved entries and completed.
            if (restart)
                typeof(NavigationBase).GetMethod("RestartEntry", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(nav, new object[] { FormEntry.Get(entryId) });
            else
                Assert.Null(nav.OpenEntry(entryId));
            Complete(ShownForm("done"));

            Assert.True(FormEntry.Get(entryId).IsComplete);
            Assert.Equal(entryId, TaskActivity.Get(activity.TaskId, 1).OutcomeId);
            Assert.True(TaskActivity.Get(activity.TaskId, 1).Completed);
        }

        [Fact]
        public void TaskActivityForm_LeftByBack_LeavesTheTaskPageItsSkip()
        {
            var screen = AddForm();
            var taskId = Guid.NewGuid();
            nav.Navigate(AppView.TaskDetail, new object[] { taskId });

            // The task page stacks the activity's form; the user goes back without sending it.
            nav.Pages[PageNames.Form].Model = new Form(new TaskActivity { TaskId = taskId, SeqNo = 1, RelatedId = screen.ScreenKey }, null, null);
            nav.Stack(PageNames.Form);
            Assert.Equal(AppView.Form, nav.Last);
            Assert.Equal("Form", nav.GetCurrentPageIndexName());
            nav.GoBack();

            // The task page offers its skip (finish) button when the two names match.
            Assert.Equal("", nav.GetCurrentPageIndexName());
            Assert.Equal(nav.GetPreviousPageIndexName(), nav.GetCurrentPageIndexName());
        }

        [Fact]
        public void HistoryEntryPrintedByItsId_ShowsItsAnswers()
        {
            var screen = AddForm();
            Assert.Null(nav.OpenForm(screen.ScreenKey, null));
            var pr = ShownForm("Gate <left> open");
            using (var saver = new FormSaveToDisk())
                Assert.Equal(FormSaveToDisk.SAVED, saver.SaveForm(pr, true));
            var hist = HistoryEntry.GetEntries().Single(h => h.FormId == pr.ActiveEntry.FormId);

            // The print interaction hands the id. The printer, a WPF element (missing on Linux),
            // is made after the template is filled.
            var print = new FormEntryPrintPR();
            Record.Exception(() => print.Initialise(new object[] { hist.Id }));
            Assert.Contains("<h2>Note v1</h2>", print.GeneratedTemplate);
            Assert.Contains("</th><td>Gate &lt;left&gt; open</td></tr>", print.GeneratedTemplate);
            Assert.DoesNotContain("{{", print.GeneratedTemplate);
        }
    }
}
