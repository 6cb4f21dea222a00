/*
 * Tests the form engine on its own: each test parses XForm text into a FormDef, wraps it in a
 * FormController and checks expression results, relevance, calculation order, answer checks,
 * repeats, languages or data-source choices. Load and At are the shared helpers: Load builds a
 * controller from XML text, and At turns an absolute path into the FormIndex that the answer and
 * jump calls take. Most tests start from EngineForms.Survey and change it with string Replace
 * calls. If a replaced fragment no longer matches the template text exactly, Replace leaves the
 * form unchanged and the test then fails for that reason. Each test loads its own controller, so
 * no form state passes between tests.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ODKCollect.Logic;
using Synotec.Common;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Data;
using TorriTia.Core.Model.Data.Helper;
using TorriTia.Core.Model.Instance;
using TorriTia.Form.Api;
using TorriTia.Model.Xform;
using TorriTia.Xform.Parse;
using TorriTia.Xform.Util;
using TorriTia.Xpath;
using Xunit;

namespace Tests.Engine
{
    /// <summary>
    /// The rules the form job rests on: expressions and functions, relevance, calculation
    /// order, constraint and required checks, repeats and parse errors.
    /// </summary>
    public class EngineRuleTests
    {
        private static FormController Load(string xform)
        {
            // No data sources are supplied here, so the data-source test builds its FormDef itself
            // with the one it needs.
            FormDef def = XFormUtils.GetFormFromInputStream(new MemoryStream(Encoding.UTF8.GetBytes(xform)), new Dictionary<string, IDataSource>(), true);
            return new FormController(new FormEntryController(new FormEntryModel(def, false)));
        }

        private static FormIndex At(FormController fc, string path)
        {
            // The path is parsed, expanded against the main instance and the first match taken.
            // For a repeated node such as /data/child/cname this gives the first copy's index. A
            // path that matches nothing makes the [0] index fail.
            return fc.FormDef.GetFormIndexByReference(fc.FormDef.MainInstance.ExpandReference(new XPathReference(XPathReference.GetPathExpr(path)).TreeRef)[0]);
        }

        /// <summary>
        /// Values the theory relies on: a = 3 and b = 4 as ints, s holds the two space-separated
        /// choices "x" and "y", t is "Ann", the three items have v = 2, 5 and 9, and a second
        /// instance 'codes' maps r to Red and b to Blue.
        /// </summary>
        private const string Items = @"<h:html xmlns=""http://www.w3.org/2002/xforms"" xmlns:h=""http://www.w3.org/1999/xhtml"">
  <h:head><h:title>Items</h:title></h:head>
  <model>
    <instance>
      <data><a>3</a><b>4</b><s>x y</s><t>Ann</t><item><v>2</v></item><item><v>5</v></item><item><v>9</v></item></data>
    </instance>
    <instance id=""codes""><root><c><k>r</k><n>Red</n></c><c><k>b</k><n>Blue</n></c></root></instance>
    <bind nodeset=""/data/a"" type=""int""/>
    <bind nodeset=""/data/b"" type=""int""/>
  </model>
  <h:body><input ref=""/data/t""><label>T</label></input></h:body>
</h:html>";

        /// <summary>
        /// Expected results come from the Items data. For example, 3 + 4 * 2 = 11, (3 + 4) div 2 =
        /// 3.5, 4 mod 3 = 1, 2 + 5 + 9 = 16, the first item with v &gt; 4 is the second one (5),
        /// and substr takes positions 1 up to 3 of "Ann", giving "nn".
        /// </summary>
        [Theory]
        [InlineData("/data/a + /data/b * 2", "11")]
        [InlineData("(/data/a + /data/b) div 2", "3.5")]
        [InlineData("/data/b mod /data/a", "1")]
        [InlineData("/data/b - /data/a - 1", "0")]
        [InlineData("-/data/a", "-3")]
        [InlineData("/data/a < /data/b and /data/b >= 4", "true")]
        [InlineData("/data/a = 4 or /data/t != 'Ann'", "false")]
        [InlineData("concat(/data/t, '-', /data/a)", "Ann-3")]
        [InlineData("if(/data/a > 2, 'big', 'small')", "big")]
        [InlineData("selected(/data/s, 'y')", "true")]
        [InlineData("count-selected(/data/s)", "2")]
        [InlineData("count(/data/item)", "3")]
        [InlineData("sum(/data/item/v)", "16")]
        [InlineData("/data/item[2]/v", "5")]
        [InlineData("/data/item[v > 4][1]/v", "5")]
        [InlineData("round(7 div 3, 2)", "2.33")]
        [InlineData("substr(/data/t, 1, 3)", "nn")]
        [InlineData("string-length(/data/t)", "3")]
        [InlineData("coalesce(/data/missing, 'none')", "none")]
        [InlineData("instance('codes')/root/c[k = 'b']/n", "Blue")]
        [InlineData("not(/data/a > 2)", "false")]
        [InlineData("/data/item[v > current()][1]/v", "5")]
        public void XPathExpressionsEvaluate(string expr, string expected)
        {
            FormController fc = Load(Items);
            FormDef def = fc.FormDef;
            // The context is rebased onto /data/a, so current() in the last case is 3. The first
            // item whose v is above 3 then has v = 5.
            TreeReference a = def.MainInstance.ExpandReference(new XPathReference(XPathReference.GetPathExpr("/data/a")).TreeRef)[0];
            string result = new XPathConditional(expr).EvalReadable(def.MainInstance, def.EvaluationContext.Rebase(a));
            Assert.Equal(expected, result);
        }

        [Fact]
        public void BadExpressionFailsTheParse()
        {
            // Cutting the right-hand operand out of the age_months calculate leaves an expression
            // that cannot parse, so loading has to throw.
            string bad = EngineForms.Survey.Replace("calculate=\"/data/age * 12\"", "calculate=\"/data/age * \"");
            Assert.Throws<XFormParseException>(() => Load(bad));
            // A function call passed as another function's argument is not supported.
            Assert.Throws<XPathTypeMismatchException>(() => new XPathConditional("not(true())"));
        }

        [Fact]
        public void GroupIsVisitedOnlyWhileRelevant()
        {
            FormController fc = Load(EngineForms.Survey);
            FormIndex job = At(fc, "/data/adult/job");
            // With age unanswered the adult group is not relevant, so stepping on from email does
            // not land on it.
            Assert.False(fc.FormDef.Next(At(fc, "/data/email"), true).Equals(At(fc, "/data/adult")));

            fc.AnswerQuestion(At(fc, "/data/age"), new IntegerData(30));

            Assert.True(fc.IsIndexRelevant(At(fc, "/data/adult")));
            fc.JumpToIndex(At(fc, "/data/email"));
            // STEP_INTO_GROUP from email enters the now-relevant group and stops on its first
            // question, job, not on the group itself.
            Assert.Equal(FormEntryController.EVENT_QUESTION, fc.StepToNextEvent(FormController.STEP_INTO_GROUP));
            Assert.Equal(job, fc.FormIndex);

            // Relevance is evaluated again on each answer: at 12 the group drops out again.
            fc.AnswerQuestion(At(fc, "/data/age"), new IntegerData(12));
            Assert.False(fc.IsIndexRelevant(At(fc, "/data/adult")));
        }

        [Fact]
        public void CalculationsFollowTheirInputsWhateverTheirOrder()
        {
            // The label_text bind is placed before the age_months bind, and it reads age_months.
            // It can only come out right if calculations run in dependency order rather than
            // declaration order.
            string form = EngineForms.Survey
                .Replace("<age_months/>", "<age_months/><label_text/>")
                .Replace("<bind nodeset=\"/data/age_months\"", "<bind nodeset=\"/data/label_text\" type=\"string\" calculate=\"concat(/data/age_months, ' months')\"/>\n    <bind nodeset=\"/data/age_months\"");
            FormController fc = Load(form);

            fc.AnswerQuestion(At(fc, "/data/age"), new IntegerData(2));

            // The age_months calculate is /data/age * 12, so an age of 2 gives 24, and label_text
            // then appends " months".
            Assert.Equal("24", fc.Instance.ResolveReference(At(fc, "/data/age_months").Reference).GetValue().GetDisplayText());
            Assert.Equal("24 months", fc.Instance.ResolveReference(At(fc, "/data/label_text").Reference).GetValue().GetDisplayText());
        }

        [Fact]
        public void ConstraintFailureCarriesItsMessageAndPassingAnswerIsKept()
        {
            FormController fc = Load(EngineForms.Survey);
            FormIndex age = At(fc, "/data/age");

            // 150 falls outside the 1 to 119 range, so the answer is refused and its message shows
            // up both on the result and on the prompt.
            AnswerValidationResult bad = fc.AnswerQuestion(age, new IntegerData(150));
            Assert.Equal(ValidationResult.CONSTRAINT_VIOLATED, bad.Result);
            Assert.Equal("Age must be 1 to 119", bad.Constraint.Message);
            Assert.Equal("Age must be 1 to 119", fc.GetQuestionPrompt(age).ConstraintText);

            AnswerValidationResult good = fc.AnswerQuestion(age, new IntegerData(40));
            Assert.Equal(ValidationResult.OK, good.Result);
            // An integer answer reads back as a long, hence 40L.
            Assert.Equal(40L, fc.GetQuestionPrompt(age).AnswerValue.Value);

            // A group has no answer to check.
            Assert.Equal(ValidationResult.OK, fc.ValidateAnswer(At(fc, "/data/adult"), null).Result);

            // A constraint with brackets of its own is checked whole.
            fc = Load(EngineForms.Survey.Replace("<bind nodeset=\"/data/name\" type=\"string\"/>", "<bind nodeset=\"/data/name\" type=\"string\" constraint=\"regex(., '^[0-9]{4}$')\"/>"));
            // The pattern accepts exactly four digits, so "12a4" fails and "1234" passes. This
            // shows the braces and brackets inside the regex did not break the constraint apart.
            Assert.Equal(ValidationResult.CONSTRAINT_VIOLATED, fc.AnswerQuestion(At(fc, "/data/name"), new StringData("12a4")).Result);
            Assert.Equal(ValidationResult.OK, fc.AnswerQuestion(At(fc, "/data/name"), new StringData("1234")).Result);
        }

        [Fact]
        public void PromptIsReadOnlyByItsOwnQuestionNotTheCurrentOne()
        {
            FormController fc = Load(EngineForms.Survey);
            fc.JumpToIndex(At(fc, "/data/age_months"));

            // The read-only flag comes from the prompted question's own bind. age_months is
            // calculated and read-only, while name stays writable whichever question is current.
            Assert.False(fc.GetQuestionPrompt(At(fc, "/data/name")).IsReadOnly);
            fc.JumpToIndex(At(fc, "/data/name"));
            Assert.True(fc.GetQuestionPrompt(At(fc, "/data/age_months")).IsReadOnly);
        }

        [Fact]
        public void MissingRequiredAnswerIsRefusedAndNotSaved()
        {
            FormController fc = Load(EngineForms.Survey);
            FormIndex email = At(fc, "/data/email");
            // A valid answer is stored first, so the test can show that the refused answers below
            // leave it in place.
            fc.AnswerQuestion(email, new StringData("a@b.c"));

            AnswerValidationResult empty = fc.AnswerQuestion(email, new StringData(""));
            AnswerValidationResult none = fc.AnswerQuestion(email, null);

            // An empty string and a null answer both count as missing for a required question.
            Assert.Equal(ValidationResult.CONSTRAINT_VIOLATED_REQUIRED, empty.Result);
            Assert.Equal(ValidationResult.CONSTRAINT_VIOLATED_REQUIRED, none.Result);
            Assert.Equal("a@b.c", fc.GetQuestionPrompt(email).AnswerValue.GetDisplayText());

            // A required choice left empty is refused too, though it has no constraint.
            fc = Load(EngineForms.Survey.Replace("<bind nodeset=\"/data/colour\" type=\"select1\"/>", "<bind nodeset=\"/data/colour\" type=\"select1\" required=\"true()\"/>"));
            // A SelectOneData with no selection counts as empty.
            Assert.Equal(ValidationResult.CONSTRAINT_VIOLATED_REQUIRED, fc.AnswerQuestion(At(fc, "/data/colour"), new SelectOneData()).Result);
        }

        [Fact]
        public void RepeatsAreAddedDeletedAndRenumbered()
        {
            FormController fc = Load(EngineForms.Survey);
            FormIndex first = At(fc, "/data/child/cname");
            fc.AnswerQuestion(first, new StringData("Al"));

            // Stepping forward from the first child's name eventually reaches the prompt that
            // offers another child.
            fc.JumpToIndex(first);
            while (fc.Event != FormEntryController.EVENT_PROMPT_NEW_REPEAT)
                fc.StepToNextEvent(FormController.STEP_INTO_GROUP);
            fc.NewRepeat();
            // After NewRepeat, the next step lands in the new copy's cname question.
            Assert.Equal(FormEntryController.EVENT_QUESTION, fc.StepToNextEvent(FormController.STEP_INTO_GROUP));
            fc.AnswerQuestion(new StringData("Bo"));
            // Passing the current repeat parent adds the third copy directly, without stepping to
            // the prompt.
            fc.NewRepeat(fc.FormIndex.RepeatParent);
            fc.StepToNextEvent(FormController.STEP_INTO_GROUP);
            fc.AnswerQuestion(new StringData("Cy"));

            // Generic drops the instance positions from the parent reference, so expanding it
            // counts every child copy: Al, Bo and Cy make 3.
            Assert.Equal(3, fc.Instance.ExpandReference(FormDef.Generic(first.Reference.GetParentRef())).Count);

            // delete the second child; the third moves up to its place
            fc.JumpToIndex(fc.Instance.ExpandReference(FormDef.Generic(first.Reference))
                .Select(r => fc.FormDef.GetFormIndexByReference(r)).ElementAt(1));
            // ElementAt(1) above is zero-based, so it picked the second copy, Bo's, and this
            // deletes it.
            fc.DeleteRepeat();

            string xml = fc.GetSubmissionXml(new XFormSerializingVisitor());
            // The submission then lists Al and Cy next to each other, ahead of meta.
            Assert.Contains("<child><cname>Al</cname></child><child><cname>Cy</cname></child><meta>", xml);
        }

        [Fact]
        public void MarkedTemplateStartsRepeatEmptyAndCopiesCarryNoMark()
        {
            // The child copy in the instance becomes a template with a default cname of "none".
            string form = EngineForms.Survey.Replace("<child><cname/></child>", "<child jr:template=\"\"><cname>none</cname></child>");
            FormController fc = Load(form);
            // A template alone produces no child in the submission.
            Assert.DoesNotContain("<child", fc.GetSubmissionXml(new XFormSerializingVisitor()));

            // The repeat juncture is the place where a new copy can be added, and it is searched
            // for among all the form's indices.
            fc.JumpToIndex(fc.FormDef.GetIndices(true).Find(i => i.IsRepeatJuncture));
            fc.NewRepeat();

            string xml = fc.GetSubmissionXml(new XFormSerializingVisitor());
            // The new copy takes the template's default value and carries no jr:template
            // attribute.
            Assert.Contains("<child><cname>none</cname></child>", xml);
        }

        [Fact]
        public void QuestionTextFollowsTheLanguageAndFillsOutputs()
        {
            // Adds en (the default) and fr translations, and points the adult group's label and
            // the job label at their itext keys. The job text embeds an output of /data/name.
            string form = EngineForms.Survey
                .Replace("<instance>", @"<itext>
      <translation lang=""en"" default=""true()""><text id=""job""><value>Job of <output value=""/data/name""/></value></text><text id=""adult""><value>Adults</value></text></translation>
      <translation lang=""fr""><text id=""job""><value>Métier de <output value=""/data/name""/></value></text><text id=""adult""><value>Adultes</value></text></translation>
    </itext>
    <instance>")
                .Replace("<group ref=\"/data/adult\"><label>Adult</label>", "<group ref=\"/data/adult\"><label ref=\"jr:itext('adult')\"/>")
                .Replace("<input ref=\"job\"><label>Job</label>", "<input ref=\"job\"><label ref=\"jr:itext('job')\"/>");
            FormController fc = Load(form);
            fc.AnswerQuestion(At(fc, "/data/name"), new StringData("Ann"));
            FormIndex job = At(fc, "/data/adult/job");

            Assert.Equal(new[] { "en", "fr" }, fc.Languages);
            // The output is filled from the name answer given above.
            Assert.Equal("Job of Ann", fc.GetQuestionPrompt(job).GetQuestionText("job", job.Reference));
            fc.Language = "fr";
            // Switching Language changes both the wording and the output fill for the same prompt.
            Assert.Equal("Métier de Ann", fc.GetQuestionPrompt(job).GetQuestionText("job", job.Reference));
            // A group's title is its own text when no keyed ":label" text is given.
            Assert.Equal("Adultes", fc.GetCaptionPrompt(At(fc, "/data/adult")).QuestionText);
        }

        [Fact]
        public void DataSourceChoicesFeedItemsetsAndExpressions()
        {
            // The two fixed colour items become an itemset over instance('colours'). colour_name
            // is added and calculated by looking up the label whose value equals the chosen
            // colour.
            string form = EngineForms.Survey
                .Replace("<item><label>Red</label><value>r</value></item>", "<itemset nodeset=\"instance('colours')/root/item\"><value ref=\"value\"/><label ref=\"label\"/></itemset>")
                .Replace("<item><label>Blue</label><value>b</value></item>", "")
                .Replace("<email/>", "<email/><colour_name/>")
                .Replace("<bind nodeset=\"/data/email\"", "<bind nodeset=\"/data/colour_name\" type=\"string\" calculate=\"instance('colours')/root/item[value = /data/colour]/label\"/>\n    <bind nodeset=\"/data/email\"");
            // The colours source supplies g = Green and y = Yellow. The same map goes into the
            // parse so that instance('colours') can resolve.
            var sources = new Dictionary<string, IDataSource> { { "colours", new TestDataSource("colours", new SelectChoice("g", "Green", 0), new SelectChoice("y", "Yellow", 1)) } };
            FormDef def = XFormUtils.GetFormFromInputStream(new MemoryStream(Encoding.UTF8.GetBytes(form)), sources, true);
            FormController fc = new FormController(new FormEntryController(new FormEntryModel(def, false)));
            FormIndex colour = At(fc, "/data/colour");

            Assert.Equal(new[] { "Green", "Yellow" }, ((QuestionDef)fc.FormDef.GetChild(colour)).Choices.Select(c => c.GetDisplayText()));
            // Choices[1] is Yellow (value y), so the colour_name lookup finds the label Yellow.
            fc.AnswerQuestion(colour, new SelectOneData(new Selection(((QuestionDef)fc.FormDef.GetChild(colour)).Choices[1])));
            Assert.Equal("Yellow", fc.Instance.ResolveReference(At(fc, "/data/colour_name").Reference).GetValue().GetDisplayText());
        }
    }
}
