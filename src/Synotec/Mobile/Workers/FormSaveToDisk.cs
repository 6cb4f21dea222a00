/*
 * Saves the active entry of a FormPR to its data folder and, when the entry is marked complete,
 * queues it for upload. SaveForm validates a completed entry and serializes the answers with
 * FormAnswerVisitor. It writes the instance XML and an answers.json read from that XML, removes
 * media the answers no longer name, then updates and saves the entry. For a completed entry,
 * SendForUpload serializes again with a history entry and works out the data-source bindings.
 * SendSubmission then writes the submission XML, applies the bindings to local data sources,
 * queues the upload and saves the history. SendSubmission reads the controller and entry that
 * SaveForm stores, so SaveForm must run first on the same object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Synotec.Common;
using Synotec.Common.Utils;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Mobile.Presenters;
using Synotec.Mobile.Models;
using ODKCollect.Logic;
using Newtonsoft.Json;

namespace Synotec.Mobile.Workers
{
    public class FormSaveToDisk : IDisposable
    {
        public const int SAVED = 500;
        public const int SAVE_ERROR = 501;
        public const int VALIDATE_ERROR = 502;
        public const int VALIDATED = 503;
        private FormPR _pr;

        private FormEntry _entry;

        /// <summary>
        /// Guard flags: a second SendSubmission on the same object neither applies the bindings
        /// again nor queues the upload twice.
        /// </summary>
        public bool _transferSent;
        public bool _dsBindingsProcessed;

        private FormController _controller;
        private string _tag;

        public string ErrorMessage { get; set; }

        public int SaveForm(FormPR pr, bool markComplete)
        {
            _pr = pr;
            _entry = pr.ActiveEntry;
            _controller = pr.Controller;
            _tag = _entry.FormScreen?.Name;
            ErrorMessage = null;
            try
            {
                // A completed entry must pass every constraint and required rule first.
                if (markComplete)
                {
                    var fails = pr.Validate();
                    if (fails.Count > 0)
                    {
                        // Only the first failed question is reported, as its question text and
                        // message.
                        ErrorMessage = fails[0].QuestionText + ": " + fails[0].ErrorMessage;
                        return VALIDATE_ERROR;
                    }
                    // Runs only for completed entries and only after validation has passed.
                    _controller.PostProcessInstance();
                }

                // This pass has no history entry, so it sets no history title; its FileNames list
                // is used below to remove media.
                var visitor = new FormAnswerVisitor(null, _controller, _entry.FormScreen?.Config?.HistoryDataName);
                var xml = _controller.GetSubmissionXml(visitor);
                Directory.CreateDirectory(_entry.DataDirectory);
                File.WriteAllText(_entry.InstanceXmlPath, xml);
                // answers.json is read back through ReadAnswers from the same XML that was just
                // written.
                var answers = ReadAnswers(XElement.Parse(xml));
                File.WriteAllText(Path.Combine(_entry.DataDirectory, "answers.json"), JsonConvert.SerializeObject(answers));
                // Media the answers no longer name are dropped from the entry's folder.
                FormEntry.DeleteIrrelevantMediaFiles(_entry.Id, visitor.FileNames);

                // The title is the answer named by HistoryDataName, searched through nested
                // groups; an empty or missing answer keeps the current title.
                var title = FindAnswer(answers, visitor.TitleDataName)?.Value;
                if (!string.IsNullOrEmpty(title))
                    _entry.DisplayTitle = title;
                _entry.IsComplete = markComplete;
                if (markComplete)
                {
                    _entry.CompleteTime = DateTime.Now;
                    // Where the entry was completed, when the form logs the user's location.
                    var position = AppConfig.Geo?.LastPosition;
                    if (position != null && (_entry.FormScreen?.Config?.LogUserLocation ?? false))
                    {
                        _entry.Latitude = position.Latitude;
                        _entry.Longitude = position.Longitude;
                    }
                }
                // The entry is saved before the upload is queued, so a failure in SendForUpload
                // leaves the saved entry on disk but still returns SAVE_ERROR.
                _entry.Save();

                SendForUpload(markComplete);
                return SAVED;
            }
            catch (Exception e)
            {
                // Any exception, from validation through queuing, becomes SAVE_ERROR with its
                // message and a log line tagged with the form screen's name.
                ErrorMessage = e.Message;
                LogProvider.WriteLine(_tag + ": saving the entry failed: " + e);
                return SAVE_ERROR;
            }
        }

        private void SendForUpload(bool markComplete)
        {
            // Only a completed entry is sent; an unfinished one stays among the saved entries.
            if (!markComplete)
                return;
            // A second serialization pass with a history entry lets the visitor set the history
            // title from the title field.
            var hist = HistoryEntry.New(_entry.FormScreen);
            var visitor = new FormAnswerVisitor(hist, _controller, _entry.FormScreen?.Config?.HistoryDataName);
            var submissionXml = _controller.GetSubmissionXml(visitor);
            var answers = ReadAnswers(XElement.Parse(submissionXml));
            visitor.BoundDSs = GetDataSourceBindings(answers);
            hist.Answers = answers;
            SendSubmission(submissionXml, visitor, hist);
        }

        /// <summary>
        /// Called at the end of saving a completed form, from SendForUpload.
        /// </summary>
        public void SendSubmission(string submissionXml, FormAnswerVisitor visitor, HistoryEntry hist)
        {
            var instanceId = _controller.GetSubmissionMetadata().instanceId;
            File.WriteAllText(_entry.SubmissionXmlPath, submissionXml);

            if (!_dsBindingsProcessed)
            {
                ProcessDataSourceBindings(visitor.BoundDSs);
                _dsBindingsProcessed = true;
            }

            if (!_transferSent)
            {
                TransferScheduler.EntryUpload(_entry);
                _transferSent = true;
            }

            if (hist != null)
            {
                // The title found during serialization wins; the entry's own title is the
                // fallback.
                hist.DisplayTitle = hist.DisplayTitle ?? _entry.DisplayTitle;
                hist.StartTime = _entry.StartTime;
                hist.CompleteTime = _entry.CompleteTime;
                hist.Latitude = _entry.Latitude;
                hist.Longitude = _entry.Longitude;
                hist.Save(_entry, _entry.FormScreen?.Config?.HistoryDays ?? 0);
            }
            LogProvider.WriteLine(_tag + ": entry " + instanceId + " queued for upload");
        }

        public void ProcessDataSourceBindings(List<DSBind> dsBinds)
        {
            foreach (var bind in dsBinds ?? new List<DSBind>())
            {
                var ds = DataSource.Get(bind.Id);
                // A binding is skipped when its source is missing, the source has no headers, or
                // the binding has no key answer.
                if (ds == null || ds.Headers == null || string.IsNullOrEmpty(bind.BoundRowId))
                    continue;
                lock (ds.GetLockObj())
                {
                    var rows = ds.Rows ?? new List<RowData>();
                    // The row is the one whose key column holds the key answer.
                    var keyCol = bind.ColumnBinds.FirstOrDefault(c => c.Answer.Name == bind.KeyDataName)?.ColumnIndex ?? 0;
                    var row = rows.FirstOrDefault(r => r.Data.Count > keyCol && r.Data[keyCol] == bind.BoundRowId);
                    if (bind.BindType == FormElementBindType.Delete)
                    {
                        if (row != null)
                            rows.Remove(row);
                    }
                    else if (bind.BindType == FormElementBindType.Upsert)
                    {
                        if (row == null)
                        {
                            // A new row has one null cell per header, with the key filled in:
                            // three headers, key column 0 and id "A7" give ["A7", null, null]. A
                            // bind on column 2 answered "5" then makes it ["A7", null, "5"].
                            row = new RowData { Data = new List<string>(new string[ds.Headers.Count]) };
                            row.Data[keyCol] = bind.BoundRowId;
                            rows.Add(row);
                        }
                        foreach (var col in bind.ColumnBinds.Where(c => c.ColumnIndex >= 0 && c.ColumnIndex < row.Data.Count))
                            row.Data[col.ColumnIndex] = col.Answer.Value;
                    }
                    // Whatever the bind type, the row count is reset and the rows are written to
                    // disk before the source is updated.
                    ds.RowCount = rows.Count;
                    ds.ShardRowsToDisk(rows, ds.AllColumnIndexes);
                    ds.Update();
                }
                ds.UnlockForAccess();
            }
        }

        /// <summary>
        /// The form's data-source bindings: each bound list gets its key answer and the answers of
        /// the questions bound to its columns.
        /// </summary>
        private List<DSBind> GetDataSourceBindings(List<FormAnswer> answers)
        {
            var binds = new List<DSBind>();
            var elements = _entry.FormScreen?.Elements ?? new List<FormElement>();
            // Only elements bound to a list with a bind type other than None are used, grouped so
            // that each list yields one binding.
            foreach (var list in elements.Where(e => e.BoundListId.HasValue && e.ListBindType.HasValue && (int)e.ListBindType.Value != (int)FormElementBindType.None).GroupBy(e => e.BoundListId.Value))
            {
                // The first non-empty BoundDataName in the group names the key answer, whose value
                // picks the row; the bind type comes from the group's first element.
                var keyName = list.Select(e => e.BoundDataName).FirstOrDefault(n => !string.IsNullOrEmpty(n));
                binds.Add(new DSBind
                {
                    Id = list.Key,
                    BindType = (FormElementBindType)(int)list.First().ListBindType.Value,
                    KeyDataName = keyName,
                    BoundRowId = FindAnswer(answers, keyName)?.Value,
                    ColumnBinds = list.Where(e => e.BoundColIndex.HasValue && FindAnswer(answers, e.Name) != null)
                                      .Select(e => new DSColumnBind { ColumnIndex = e.BoundColIndex.Value, Answer = FindAnswer(answers, e.Name) }).ToList()
                });
            }
            return binds;
        }

        /// <summary>
        /// The answers of a submission serialized by FormAnswerVisitor: one per node, typed by its
        /// type attribute, groups holding their children's answers.
        /// </summary>
        private List<FormAnswer> ReadAnswers(XElement parent)
        {
            var elements = _entry.FormScreen?.Elements ?? new List<FormElement>();
            var answers = new List<FormAnswer>();
            foreach (var node in parent.Elements())
            {
                FormElementType type;
                // A node without a type attribute that parses is typed Group when it has children
                // and Text otherwise.
                if (!Enum.TryParse((string)node.Attribute("type") ?? "", out type))
                    type = node.HasElements ? FormElementType.Group : FormElementType.Text;
                // Name and ID are both the node's local name; the question text comes from the
                // form element with that name, or is null.
                var answer = new FormAnswer
                {
                    Name = node.Name.LocalName,
                    ID = node.Name.LocalName,
                    Type = type,
                    QuestionText = elements.FirstOrDefault(e => e.Name == node.Name.LocalName)?.QuestionText
                };
                // Nested elements are read recursively as the group's answers, and leaf nodes keep
                // their text. For a choice type the split below then replaces Answers: "red blue"
                // gives two answers, "red" and "blue", each named as the parent.
                if (node.HasElements)
                    answer.Answers = ReadAnswers(node);
                else
                    answer.Value = node.Value;
                // A choice answer holds its chosen values as its answers, which its text is built from.
                if (FormElementTypeUtility.FormSelectAllTypes.Contains(type))
                    answer.Answers = node.Value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(v => new FormAnswer { Name = answer.Name, Value = v }).ToList();
                answers.Add(answer);
            }
            return answers;
        }

        private static FormAnswer FindAnswer(List<FormAnswer> answers, string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            // Searches the flattened answers so names inside groups are found; the first match
            // wins, and an empty name returns null before any search.
            return FormEntryPrintPR.Flatten(answers).FirstOrDefault(a => a.Name == name);
        }

        public void Dispose()
        {
        }
    }
}
