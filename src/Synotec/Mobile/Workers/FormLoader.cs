using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Synotec.Common;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Mobile.Models;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Instance;
using TorriTia.Core.Services;
using TorriTia.Form.Api;
using TorriTia.Model;
using ODKCollect.Logic;
using FormDef = TorriTia.Core.Model.FormDef;

namespace Synotec.Mobile.Workers
{
    /// <summary>
    /// Builds a form controller from a form definition, an instance XML path, field parameters and
    /// step results.
    /// </summary>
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
            return null;
        }

        /// <summary>
        /// Virtual so a subclass can change how the instance XML is imported into the entry
        /// controller.
        /// </summary>
        public virtual bool ImportData(string instanceXml, FormEntryController fec)
        {
            return true;
        }

        private void SetupLockValues(Dictionary<string, IDataSource> dataSourcesThisForm)
        {
        }
    }
}
