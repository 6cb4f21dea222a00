using System;
using System.Collections.Generic;
using System.Linq;
using Synotec.Common;
using Synotec.Common.Comparers;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Mobile.Common.LogConfig;
using Synotec.Mobile.Presenters;
using Synotec.Mobile.KeyValueStore;
using Synotec.Mobile.Models;
using ODKCollect.Logic;

namespace Synotec.Mobile.Workers
{
    /// <summary>
    /// Disposable, so callers should release it, for example with a using block.
    /// </summary>
    public class FormSaveToDisk : IDisposable
    {
        /// <summary>
        /// Result codes 500 to 503. Each value must stay distinct so callers can tell a save from a
        /// validation outcome.
        /// </summary>
        public const int SAVED = 500;
        public const int SAVE_ERROR = 501;
        public const int VALIDATE_ERROR = 502;
        public const int VALIDATED = 503;
        private FormPR _pr;

        private FormEntry _entry;

        /// <summary>
        /// Public mutable flags that any caller can read or reset.
        /// </summary>
        public bool _transferSent;
        public bool _dsBindingsProcessed;

        private FormController _controller;
        private string _tag;

        public string ErrorMessage { get; set; }

        public int SaveForm(FormPR pr, bool markComplete)
        {
            return 0;
        }

        private void SendForUpload(bool markComplete)
        {
        }

        /// <summary>
        /// This method is called from two places. 1. At the end of saving a form and sending for upload, in
        /// a background thread. 2. After the submission has been received by the back end and Accepted and the
        /// entry is being deleted.
        /// </summary>
        public void SendSubmission(string submissionXml, FormAnswerVisitor visitor, HistoryEntry hist)
        {
            
        }

        public void ProcessDataSourceBindings(List<DSBind> dsBinds)
        {
        }

        public void Dispose()
        {
        }
    }
}
