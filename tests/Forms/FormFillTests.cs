/*
 * Builds a form screen from a template, opens a new entry in FormPR, answers questions by their
 * FormIndex and saves through FormSaveToDisk. It then reads back what the save left in the store:
 * the FormEntry, its submission XML, the HistoryEntry, the queued Transfer rows and a bound
 * DataSource's rows. MakeScreen has to run before Open, because it writes the template file that
 * LoadEntry reads. Answer returns null when an answer is taken and the constraint message when it
 * is refused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Synotec.Common;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile;
using FormElementBindType = Synotec.Common.FormElementBindType;
using Synotec.Mobile.Abstraction;
using Synotec.Mobile.Models;
using Synotec.Mobile.Presenters;
using Synotec.Mobile.Presenters.FormWidgets;
using Synotec.Mobile.Workers;
using Tests.Data;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Data;
using TorriTia.Core.Model.Data.Helper;
using TorriTia.Form.Api;
using Xunit;

namespace Tests.Forms
{
    /// <summary>
    /// Filling a form the way the form screen drives the engine, and saving it with FormSaveToDisk:
    /// the entry, its history entry and its queued upload (entry and file) in the store.
    /// </summary>
    [Collection("Store")]
    public class FormFillTests : StoreTest
    {
        /// <summary>
        /// Name is required, age must lie between 1 and 119, photo is a binary upload and condition
        /// offers the single choice good, and each test relies on one of these rules.
        /// </summary>
        private const string Visit = @"<h:html xmlns=""http://www.w3.org/2002/xforms"" xmlns:h=""http://www.w3.org/1999/xhtml"" xmlns:jr=""http://openrosa.org/javarosa"">
  <h:head><h:title>Visit</h:title></h:head>
  <model>
    <instance>
      <data id=""visit"">
        <name/>
        <age/>
        <photo/>
        <condition/>
        <meta><instanceID/></meta>
      </data>
    </instance>
    <bind nodeset=""/data/name"" type=""string"" required=""true()""/>
    <bind nodeset=""/data/age"" type=""int"" constraint="". &gt; 0 and . &lt; 120"" jr:constraintMsg=""Age must be 1 to 119""/>
    <bind nodeset=""/data/photo"" type=""binary""/>
    <bind nodeset=""/data/condition"" type=""select1""/>
    <bind nodeset=""/data/meta/instanceID"" type=""string""/>
  </model>
  <h:body>
    <input ref=""/data/name""><label>Name</label></input>
    <input ref=""/data/age""><label>Age</label></input>
    <upload ref=""/data/photo"" mediatype=""image/*""><label>Photo</label></upload>
    <select1 ref=""/data/condition""><label>Condition</label><item><label>Good</label><value>good</value></item></select1>
  </h:body>
</h:html>";

        private static FormScreen MakeScreen(string template)
        {
            // Each call makes a screen with a new Id. VersionNo 3 is the FormVersion the history
            // entry must carry, and the config names name as the history data name, whose answer
            // the first test expects as DisplayTitle.
            var screen = Screen.FromDownload(new ScreenData { Id = Guid.NewGuid(), ScreenType = ScreenType.Form, Name = "Visit", VersionNo = 3, ProviderId = 7, ConfigJsv = "{Design:{TemplateName:Visit},HistoryDataName:name,HistoryDays:30}" },
                Transfer.PRIORITY_BG_NORMAL).To<FormScreen>();
            // The template is written to the screen's own template path, where the loader looks
            // for it.
            File.WriteAllText(screen.GetFilePath(screen.AppTemplatePath), template);
            return screen;
        }

        /// <summary>
        /// A new entry opened in the form presenter, its XForm loaded into the engine.
        /// </summary>
        private static FormPR Open(FormScreen screen)
        {
            var pr = new FormPR(new FormPRParams(screen, AppView.Form, null));
            Guid presented = Guid.Empty;
            // The handler records the id that EntryPresented hands on, so the next assertion
            // proves StartEntry raised the event for the new entry.
            pr.EntryPresented += id => presented = id;
            pr.StartEntry();
            Assert.Equal(pr.ActiveEntry.Id, presented);
            // If the load fails, the assertion message is the presenter's ErrorMessage.
            Assert.True(pr.LoadEntry(), pr.ErrorMessage);
            return pr;
        }

        internal static FormIndex Question(FormPR pr, string name)
        {
            // Matches only the last name step of each reference and takes the first match. A name
            // found twice gives the first match, and a name found nowhere makes First throw
            // InvalidOperationException.
            return pr.Controller.FormDef.GetIndices(false).First(i => i.Reference != null && i.Reference.GetNameLast() == name);
        }

        private static int Save(FormPR pr, bool complete)
        {
            // The saver is disposed after each save, and the result is a status such as SAVED or
            // VALIDATE_ERROR.
            using (var saver = new FormSaveToDisk())
                return saver.SaveForm(pr, complete);
        }

        [Fact]
        public void FilledForm_SavedComplete_IsStoredWithHistoryAndQueuedUpload()
        {
            var pr = Open(MakeScreen(Visit));
            var entry = pr.ActiveEntry;
            Directory.CreateDirectory(entry.DataDirectory);
            // The photo file is put in the entry's data directory before the FileData answer names
            // it. The file transfer checked below lists that same name.
            File.WriteAllBytes(Path.Combine(entry.DataDirectory, "photo.jpg"), new byte[] { 1, 2, 3 });

            // The answers go to the engine page by page, as the widgets hand them on.
            Assert.Equal("Age must be 1 to 119", pr.Answer(Question(pr, "age"), new IntegerData(200)));
            // The answer 200 was refused just above, so this second answer, 40, is the one that
            // gets saved.
            Assert.Null(pr.Answer(Question(pr, "age"), new IntegerData(40)));
            Assert.Null(pr.Answer(Question(pr, "name"), new StringData("Ann")));
            Assert.Null(pr.Answer(Question(pr, "photo"), new FileData(Question(pr, "photo").Reference) { Value = "photo.jpg" }));
            var condition = Question(pr, "condition");
            // The selection is built from the question definition's first choice, whose value is
            // good.
            Assert.Null(pr.Answer(condition, new SelectOneData(new Selection(((QuestionDef)pr.Controller.FormDef.GetChild(condition)).Choices[0]))));
            Assert.True(pr.HasChanges);

            Assert.Equal(FormSaveToDisk.SAVED, Save(pr, true));

            var saved = FormEntry.Get(entry.Id);
            Assert.True(saved.IsComplete);
            Assert.Equal("Ann", saved.DisplayTitle);
            // The submission XML tags the age with its type, Integer.
            Assert.Contains("<age type=\"Integer\">40</age>", File.ReadAllText(saved.SubmissionXmlPath));
            Assert.Equal("40", saved.Answers.First(a => a.Name == "age").Value);
            // A choice read back shows its chosen value, as History and the printout show it.
            Assert.Equal("good", saved.Answers.First(a => a.Name == "condition").GetAnswerText(new DisplayDateTimeFormatter()));

            // Single requires exactly one history entry for this form: the one the complete save
            // added.
            var hist = HistoryEntry.GetEntries().Single(h => h.FormId == entry.FormId);
            Assert.Equal("Ann", hist.DisplayTitle);
            Assert.Equal("Visit", hist.FormName);
            Assert.Equal(3, hist.FormVersion);

            var upload = Transfer.Get(entry.Id, TransferType.FormEntry);
            Assert.Equal(TransferStatus.Pending, upload.TransferStatus);
            // The photo goes in a second transfer of its own type, whose Details name the file.
            var files = Transfer.Get(entry.Id, TransferType.FormEntryFileUp);
            Assert.Contains("photo.jpg", files.Details);
        }

        [Fact]
        public void IncompleteEntry_IsSavedWithoutUpload_AndCompletingItFailsValidation()
        {
            var pr = Open(MakeScreen(Visit));
            pr.Answer(Question(pr, "age"), new IntegerData(30));

            // The required name is missing: completing is refused and the failure listed.
            Assert.Equal(FormSaveToDisk.VALIDATE_ERROR, Save(pr, true));
            // Only the missing name fails validation, because age 30 meets its constraint.
            Assert.EndsWith("Name", pr.ValidationFails.Single().QuestionText);
            Assert.Null(Transfer.Get(pr.ActiveEntry.Id, TransferType.FormEntry));

            Assert.Equal(FormSaveToDisk.SAVED, Save(pr, false));
            var saved = FormEntry.Get(pr.ActiveEntry.Id);
            Assert.False(saved.IsComplete);
            Assert.Contains(FormEntry.GetEntries(false), e => e.Id == saved.Id);
            Assert.Null(Transfer.Get(saved.Id, TransferType.FormEntry));
            // Neither the refused complete save nor the draft save adds a history entry.
            Assert.Empty(HistoryEntry.GetEntries());

            // Resumed, the saved answers come back from the entry's instance.
            var resumed = new FormPR(new FormPRParams(pr.Screen, AppView.Form, null)) { ActiveEntry = saved };
            // The resumed presenter is handed the saved entry instead of calling StartEntry, and
            // LoadEntry fills the engine from that entry's instance.
            Assert.True(resumed.LoadEntry());
            Assert.Equal("30", resumed.Controller.GetQuestionPrompt(Question(resumed, "age")).AnswerValue.GetDisplayText());
        }

        [Fact]
        public void DataSourceBinding_CompletedEntry_UpsertsThenDeletesTheKeyedRow()
        {
            var ds = new DataSource { Id = Guid.NewGuid(), Name = "people" };
            ds.SetHeaderConfigs(new List<HeaderConfig> { new HeaderConfig { Name = "name" }, new HeaderConfig { Name = "age" } });
            ds.Create();
            // The form's questions are bound to the list's columns, the row keyed by the name.
            var screen = MakeScreen(Visit);
            // Both questions upsert into the list, name into column 0 and age into column 1. Only
            // name carries BoundDataName, the key the row is matched by.
            screen.Config.Elements = new List<FormElement>
            {
                new FormElement { Name = "name", BoundListId = ds.Id, ListBindType = FormElementBindType.Upsert, BoundColIndex = 0, BoundDataName = "name" },
                new FormElement { Name = "age", BoundListId = ds.Id, ListBindType = FormElementBindType.Upsert, BoundColIndex = 1 }
            };
            var pr = Open(screen);
            pr.Answer(Question(pr, "name"), new StringData("Ann"));
            pr.Answer(Question(pr, "age"), new IntegerData(40));
            Assert.Equal(FormSaveToDisk.SAVED, Save(pr, true));
            // Row data are strings, so the integer answer 40 is stored as the text 40.
            Assert.Equal(new[] { "Ann", "40" }, DataSource.Get(ds.Id).Rows.Single().Data);

            // Bound to delete, a completed entry removes the row its key answer names.
            screen.Elements.ForEach(e => e.ListBindType = FormElementBindType.Delete);
            // A fresh entry on the same screen answers only the key question, and the delete
            // binding removes the row whose name is Ann.
            pr = Open(screen);
            pr.Answer(Question(pr, "name"), new StringData("Ann"));
            Assert.Equal(FormSaveToDisk.SAVED, Save(pr, true));
            Assert.Empty(DataSource.Get(ds.Id).Rows);
        }
    }
}
