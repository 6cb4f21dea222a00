/*
 * Builds a FormController for filling in an entry from a form screen's template. LoadForm loads
 * the template XML, writes the field parameters into its instance, gathers the data sources the
 * form names, parses the result into a FormDef and sets $stepindex. It then loads a saved instance
 * XML into the model, or, for a new entry, writes the entry id into the instance. On any failure
 * it returns null and leaves the reason in ErrorMessage, which each load clears first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Linq;
using Synotec.Common;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Mobile.Models;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Instance;
using TorriTia.Core.Services;
using TorriTia.Form.Api;
using TorriTia.Xform.Parse;
using TorriTia.Xform.Util;
using TorriTia.Model;
using ODKCollect.Logic;
using FormDef = TorriTia.Core.Model.FormDef;

namespace Synotec.Mobile.Workers
{
    public class FormLoader
    {
        private XElement _lockValuesRoot;
        private XElement _mediaNode;
        private int _stepIndex;
        public string ErrorMessage { get; set; }
        public bool TimeExecution { get; set; }

        private bool _sendAnswersSet;

        private string _backgroundData;

        public FormController LoadForm(
            FormScreen formdefn, 
            string instanceXmlPath,
            List<KeyValue> fieldParams, 
            Guid entryId, 
            List<FormStepResult> stepResults,
            bool isReadOnlyMode)
        {
            ErrorMessage = null;
            string templatePath = formdefn.GetFilePath(formdefn.AppTemplatePath);
            if (!File.Exists(templatePath))
            {
                ErrorMessage = "The form's template " + formdefn.AppTemplatePath + " is missing";
                return null;
            }

            // The field parameters go into the instance as its starting values.
            XDocument template = XDocument.Load(templatePath);
            XFormUtils.LoadInstanceWithFieldParams(XFormUtils.GetInstanceRoot(template.Root), fieldParams);

            var dataSourcesThisForm = new Dictionary<string, IDataSource>();
            foreach (var id in formdefn.DataSourceIds)
            {
                // The program's own sources (drafts, history, open tasks) are built here; the
                // others are the downloaded ones held locally.
                DataSource ds;
                // App-type ids get a new source initialised from the id instead of a locally
                // stored one.
                if (AppDataSource.IsAppType(id))
                {
                    ds = new DataSource();
                    AppDataSource.InitForId(ds, id);
                }
                else
                {
                    ds = DataSource.Get(id);
                }
                // Sources are keyed by name: a missing source is skipped, and when a later id has
                // a source with the same name, the first one is kept.
                if (ds != null && !dataSourcesThisForm.ContainsKey(ds.Name))
                    dataSourcesThisForm.Add(ds.Name, ds);
            }

            FormDef formDef;
            try
            {
                // The form is parsed from the modified template text in memory, so the field
                // parameter values written above are part of the definition.
                using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(template.ToString())))
                {
                    formDef = XFormUtils.GetFormFromInputStream(stream, dataSourcesThisForm, true);
                }
            }
            catch (Exception e)
            {
                ErrorMessage = e.Message;
                return null;
            }

            // The workflow step the entry is at, for expressions that read $stepindex.
            _stepIndex = stepResults == null ? 0 : stepResults.Count;
            // Stored as a double: two prior step results give 2.0, and a null list gives 0.
            formDef.EvaluationContext.setProperty("stepindex", (double)_stepIndex);

            var fec = new FormEntryController(new FormEntryModel(formDef, isReadOnlyMode));
            // A saved instance file is used instead of the new-entry id; if it fails to import, no
            // controller is returned.
            if (!string.IsNullOrEmpty(instanceXmlPath) && File.Exists(instanceXmlPath))
            {
                if (!ImportData(File.ReadAllText(instanceXmlPath), fec))
                    return null;
            }
            else
            {
                SetInstanceId(formDef, entryId);
            }
            return new FormController(fec);
        }

        /// <summary>
        /// A new entry's instance id is the entry's own id.
        /// </summary>
        private static void SetInstanceId(FormDef formDef, Guid entryId)
        {
            if (entryId == Guid.Empty)
                return;
            // Looks for meta and then instanceID inside it; if either is missing, the instance is
            // left as parsed.
            var meta = formDef.MainInstance.AnswerOfId("meta", null, null);
            var id = meta == null ? null : formDef.MainInstance.AnswerOfId("instanceID", null, meta);
            // The value is "uuid:" followed by the Guid's default hyphenated text.
            if (id != null)
                id.SetValue(new TorriTia.Core.Model.Data.StringData("uuid:" + entryId));
        }

        public virtual bool ImportData(string instanceXml, FormEntryController fec)
        {
            try
            {
                // Loads the saved XML into the form held by the entry model; any parse or load
                // exception becomes a false result, with its message kept in ErrorMessage.
                XFormParser.LoadXmlInstance(fec.Model.Form, XDocument.Parse(instanceXml));
                return true;
            }
            catch (Exception e)
            {
                ErrorMessage = e.Message;
                return false;
            }
        }

        private void SetupLockValues(Dictionary<string, IDataSource> dataSourcesThisForm)
        {
        }
    }
}
