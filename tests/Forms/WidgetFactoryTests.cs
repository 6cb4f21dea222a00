/*
 * Loads one form holding a question of each kind through FormLoader. It maps every question and
 * group to the widget kind name that FormWidgetPresenter.GetWidgetKind picks for its prompt, then
 * compares those names with a fixed table. Questions take their prompt from the form controller,
 * while groups use a FormEntryPrompt built from the form definition and index. The table group is
 * checked separately, through the widget Create makes for it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Synotec.Mobile.Models;
using Synotec.Mobile.Presenters.FormWidgets;
using Synotec.Mobile.Workers;
using Tests.Data;
using Xunit;

namespace Tests.Forms
{
    /// <summary>
    /// The widget factory's choice of widget for each question type the engine gives.
    /// </summary>
    [Collection("Store")]
    public class WidgetFactoryTests : StoreTest
    {
        /// <summary>
        /// The pairs show how appearance and media type choose a widget: one and steps are both
        /// select1, code and inline are both barcode, and pic, clip, doc and sig are all binary,
        /// told apart by appearance or mediatype. The fields i, d, many, x and y are loaded but
        /// have no expected kind.
        /// </summary>
        private const string AllTypes = @"<h:html xmlns=""http://www.w3.org/2002/xforms"" xmlns:h=""http://www.w3.org/1999/xhtml"">
  <h:head><h:title>Types</h:title></h:head>
  <model>
    <instance>
      <data id=""types""><t/><i/><d/><day/><hour/><stamp/><one/><many/><steps/><pos/><code/><inline/><pic/><clip/><doc/><sig/><go/><sec><x/></sec><tab><y/></tab><api/></data>
    </instance>
    <bind nodeset=""/data/t"" type=""string""/>
    <bind nodeset=""/data/i"" type=""int""/>
    <bind nodeset=""/data/d"" type=""decimal""/>
    <bind nodeset=""/data/day"" type=""date""/>
    <bind nodeset=""/data/hour"" type=""time""/>
    <bind nodeset=""/data/stamp"" type=""dateTime""/>
    <bind nodeset=""/data/one"" type=""select1""/>
    <bind nodeset=""/data/many"" type=""select""/>
    <bind nodeset=""/data/steps"" type=""select1""/>
    <bind nodeset=""/data/pos"" type=""geopoint""/>
    <bind nodeset=""/data/code"" type=""barcode""/>
    <bind nodeset=""/data/inline"" type=""barcode""/>
    <bind nodeset=""/data/pic"" type=""binary""/>
    <bind nodeset=""/data/clip"" type=""binary""/>
    <bind nodeset=""/data/doc"" type=""binary""/>
    <bind nodeset=""/data/sig"" type=""binary""/>
    <bind nodeset=""/data/sec/x"" type=""string""/>
    <bind nodeset=""/data/tab/y"" type=""string""/>
    <bind nodeset=""/data/api"" type=""string""/>
  </model>
  <h:body>
    <input ref=""/data/t""><label>T</label></input>
    <input ref=""/data/i""><label>I</label></input>
    <input ref=""/data/d""><label>D</label></input>
    <input ref=""/data/day""><label>Day</label></input>
    <input ref=""/data/hour""><label>Hour</label></input>
    <input ref=""/data/stamp""><label>Stamp</label></input>
    <select1 ref=""/data/one""><label>One</label><item><label>A</label><value>a</value></item></select1>
    <select ref=""/data/many""><label>Many</label><item><label>A</label><value>a</value></item></select>
    <select1 ref=""/data/steps"" appearance=""steps""><label>Steps</label><item><label>A</label><value>a</value></item></select1>
    <input ref=""/data/pos""><label>Pos</label></input>
    <input ref=""/data/code""><label>Code</label></input>
    <input ref=""/data/inline"" appearance=""inline""><label>Inline</label></input>
    <upload ref=""/data/pic"" mediatype=""image/*""><label>Pic</label></upload>
    <upload ref=""/data/clip"" mediatype=""video/*""><label>Clip</label></upload>
    <upload ref=""/data/doc"" mediatype=""application/*""><label>Doc</label></upload>
    <upload ref=""/data/sig"" mediatype=""image/*"" appearance=""signature""><label>Sig</label></upload>
    <trigger ref=""/data/go""><label>Go</label></trigger>
    <group ref=""/data/sec""><label>Sec</label><input ref=""/data/sec/x""><label>X</label></input></group>
    <group ref=""/data/tab"" appearance=""table""><label>Tab</label><input ref=""/data/tab/y""><label>Y</label></input></group>
    <input ref=""/data/api"" appearance=""rest""><label>Api</label></input>
  </h:body>
</h:html>";

        [Fact]
        public void EachQuestionType_GetsItsWidget()
        {
            var screen = new FormScreen();
            // File.WriteAllText creates no directory, so the config folder is made first. The
            // config names the Types template.
            Directory.CreateDirectory(Path.GetDirectoryName(screen.ConfigJsvPath));
            File.WriteAllText(screen.ConfigJsvPath, "{\"Design\":{\"TemplateName\":\"Types\"}}");
            File.WriteAllText(screen.GetFilePath(screen.AppTemplatePath), AllTypes);
            // The returned controller supplies the form definition and the question prompts used
            // below.
            var fc = new FormLoader().LoadForm(screen, null, null, Guid.NewGuid(), null, false);

            // Only Question children are keyed here. ToDictionary throws on a repeated last name,
            // and every name in the template is different.
            var kinds = fc.FormDef.GetIndices(false).Where(i => i.Reference != null && fc.FormDef.GetChild(i) is TorriTia.Core.Model.Question)
                .ToDictionary(i => i.Reference.GetNameLast(), i => FormWidgetPresenter.GetWidgetKind(fc.GetQuestionPrompt(i)));
            // A group inside a page gets a widget as FormPR asks for it: a prompt of the group.
            foreach (var i in fc.FormDef.GetIndices(false).Where(i => i.Reference != null && fc.FormDef.GetChild(i) is TorriTia.Core.Model.GroupDef))
                kinds[i.Reference.GetNameLast()] = FormWidgetPresenter.GetWidgetKind(new TorriTia.Form.Api.FormEntryPrompt(fc.FormDef, i, false));

            // Two examples: steps, with appearance steps, expects Step while the plain select1 one
            // expects ChoicesSuper, and the video upload clip expects Audio.
            var expected = new Dictionary<string, string>
            {
                { "t", "String" }, { "day", "Date" }, { "hour", "Time" }, { "stamp", "DateTime" },
                { "one", "ChoicesSuper" }, { "steps", "Step" }, { "pos", "GeoPoint" },
                { "code", "BarcodeCapture" }, { "inline", "BarcodeInline" }, { "pic", "GalleryMedia" }, { "clip", "Audio" },
                { "doc", "File" }, { "sig", "Signature" }, { "go", "Action" },
                { "sec", "Section" }, { "api", "Rest" }
            };
            // The failure message shows the key and the kind actually found. A key missing from
            // kinds makes the indexer throw KeyNotFoundException.
            foreach (var e in expected)
                Assert.True(e.Value == kinds[e.Key], e.Key + ": " + kinds[e.Key]);
            // A table group has no widget of its own: it is shown as a section.
            var table = fc.FormDef.GetIndices(false).First(i => i.Reference != null && i.Reference.GetNameLast() == "tab");
            // Here tab is only looked up by name. Create, passed null as its second argument, must
            // return a SectionWidgetPR for it.
            Assert.IsType<SectionWidgetPR>(FormWidgetPresenter.Create(new TorriTia.Form.Api.FormEntryPrompt(fc.FormDef, table, false), null));
        }
    }
}
