/*
 * Runs the form job through the stored program. A form screen is created as its download would
 * create it and its template file is written with the Survey XML. FormLoader then opens it with a
 * name field parameter, each question is stepped to and answered in order, and the submission is
 * saved and loaded back. StoreTest gives each run a fresh temp data folder, which holds both the
 * template file and the saved instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ODKCollect.Logic;
using Synotec.Common;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile.Models;
using Synotec.Mobile.Workers;
using Tests.Data;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Data;
using TorriTia.Core.Model.Data.Helper;
using TorriTia.Form.Api;
using Xunit;

namespace Tests.Engine
{
    /// <summary>
    /// The form job end to end: a form screen's template loaded through FormLoader, stepped and
    /// answered through its group and repeat, the instance saved and loaded back.
    /// </summary>
    [Collection("Store")]
    public class FormJobTests : StoreTest
    {
        /// <summary>A form screen stored as its download stores it: the service's config is JSV.</summary>
        private static FormScreen MakeScreen()
        {
            // The JSV config names the template Survey. The screen is converted to a FormScreen so
            // that its template path can be read.
            var screen = Screen.FromDownload(new ScreenData { Id = Guid.NewGuid(), ScreenType = ScreenType.Form, ConfigJsv = "{Design:{TemplateName:Survey}}" },
                Transfer.PRIORITY_BG_NORMAL).To<FormScreen>();
            // The template goes to the file path the screen itself derives, which is where
            // FormLoader looks for it.
            File.WriteAllText(screen.GetFilePath(screen.AppTemplatePath), EngineForms.Survey);
            return screen;
        }

        private static string Value(FormController fc, FormIndex index)
        {
            var data = fc.GetQuestionPrompt(index).AnswerValue;
            // An unanswered question has no AnswerValue, so null is returned in place of its
            // display text.
            return data == null ? null : data.GetDisplayText();
        }

        [Fact]
        public void FormIsLoadedFilledSavedAndReloaded()
        {
            var screen = MakeScreen();
            var entryId = Guid.NewGuid();
            var loader = new FormLoader();
            // With no instance path, a new entry is started under entryId, and the "name" field
            // parameter prefills that question.
            var fc = loader.LoadForm(screen, null, new List<KeyValue> { new KeyValue("name", "Ann") }, entryId, null, false);
            Assert.NotNull(fc);

            // name, filled from the field parameter
            Assert.Equal(FormEntryController.EVENT_QUESTION, fc.StepToNextEvent(FormController.STEP_INTO_GROUP));
            Assert.Equal("Ann", Value(fc, fc.FormIndex));

            // age
            fc.StepToNextEvent(FormController.STEP_INTO_GROUP);
            // The age index is kept so that the same question can be read from the reloaded
            // controller.
            var age = fc.FormIndex;
            Assert.Equal(ValidationResult.OK, fc.AnswerQuestion(new IntegerData(30)).Result);

            // colour
            fc.StepToNextEvent(FormController.STEP_INTO_GROUP);
            var colour = (QuestionDef)fc.FormDef.GetChild(fc.FormIndex);
            // Choices[1] is the second choice in the template's list.
            fc.AnswerQuestion(new SelectOneData(new Selection(colour.Choices[1])));

            // email
            fc.StepToNextEvent(FormController.STEP_INTO_GROUP);
            Assert.Equal(ValidationResult.OK, fc.AnswerQuestion(new StringData("ann@example.org")).Result);

            // the adult group is relevant at 30, so its question comes next
            Assert.Equal(FormEntryController.EVENT_QUESTION, fc.StepToNextEvent(FormController.STEP_INTO_GROUP));
            Assert.Equal("job", fc.FormIndex.Reference.GetNameLast());
            fc.AnswerQuestion(new StringData("Baker"));

            // one child given, no other at the repeat prompt
            fc.StepToNextEvent(FormController.STEP_INTO_GROUP);
            fc.AnswerQuestion(new StringData("Al"));
            // Stepping on from the repeat prompt without adding a copy leaves just the one child
            // and goes to the end of the form.
            Assert.Equal(FormEntryController.EVENT_PROMPT_NEW_REPEAT, fc.StepToNextEvent(FormController.STEP_INTO_GROUP));
            Assert.Equal(FormEntryController.EVENT_END_OF_FORM, fc.StepToNextEvent(FormController.STEP_INTO_GROUP));

            // back over the repeat prompt to the child
            Assert.Equal(FormEntryController.EVENT_PROMPT_NEW_REPEAT, fc.StepToPreviousEvent());
            Assert.Equal(FormEntryController.EVENT_QUESTION, fc.StepToPreviousEvent());
            Assert.Equal("Al", Value(fc, fc.FormIndex));

            // FormAnswerVisitor writes type and group attributes on the elements, as the repeat
            // assertion below shows.
            var xml = fc.GetSubmissionXml(new FormAnswerVisitor(null, fc, "name"));
            // The age of 30 gives 30 * 12 = 360 through the template's calculate.
            Assert.Contains("<age_months>360</age_months>", xml);
            Assert.Contains("<child type=\"RepeatGroup\" group=\"repeat:child\"><cname type=\"Text\">Al</cname></child>", xml);
            // The instance ID is the entryId passed to LoadForm, with a "uuid:" prefix.
            Assert.Contains("<instanceID>uuid:" + entryId + "</instanceID>", xml);
            var saved = Path.Combine(Folder, "instance.xml");
            File.WriteAllText(saved, xml);

            // Given the saved path, the loader fills the answers from that file. The age index
            // from the first controller still applies because the template is the same.
            var reloaded = new FormLoader().LoadForm(screen, saved, null, entryId, null, false);
            Assert.Equal("30", Value(reloaded, age));
            // Serialising again after the reload has to give exactly the same XML.
            Assert.Equal(xml, reloaded.GetSubmissionXml(new FormAnswerVisitor(null, reloaded, "name")));
        }
    }
}
