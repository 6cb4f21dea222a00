/*
 * FormEntry keeps one filled-in form: a record in a LiteDB collection reached through DbHelper,
 * plus a folder named by the entry's Id under ReStoreDirectory that holds its instance and
 * submission XML, answers JSON, generated HTML and any media files. New builds an unsaved entry
 * from a FormScreen, and Save stamps the times, creates the folder and upserts the record. Get and
 * the private Find load stored entries, with Find putting the most recently saved first. ToDTO
 * packs an entry, its XML and its media file names into a FormEntryData. FromDownload turns a
 * FormEntryData back into a completed, stored entry.
 */
using Synotec.Common;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile.Utils;
using ServiceStack;
using ServiceStack.Text;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using Synotec.Context.ReStore;
using LiteDB;
using Newtonsoft.Json;

namespace Synotec.Mobile.Models
{
    public class FormEntry : IDisplayable
    {
        /// <summary>
        /// Id is the key for both stores and also names the entry's folder, so changing it after
        /// files are written leaves them under the old folder.
        /// </summary>
        [SQLite.PrimaryKey]
        [LiteDB.BsonId]
        public Guid Id { get; set; }
        public Guid ScreenKey { get; set; }
        public Guid FormId { get; set; }
        public int ProviderId { get; set; }
        public DateTime SavedDateTime { get; set; }

        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public DateTime StartTime { get; set; }
        public DateTime CompleteTime { get; set; }
        public string LastTemplateGenerateScreenEtag { get; set; }
        /// <summary>
        /// Defaults to true, so an entry built directly, as FromDownload does, counts as complete;
        /// New sets it to false.
        /// </summary>
        public bool IsComplete { get; set; } = true;

        public Guid TaskId { get; set; }

        public int ActivitySeqNo { get; set; }

        public string EmailTo { get; set; }

        public string SaveText { get; set; }

        public string DisplayTitle { get; set; }

        public string StepsJsv { get; set; }

        public string ResultJsv { get; set; }

        /// <summary>
        /// This is not stored, so LiteDB builds loaded entries with the initializer value true;
        /// Get, Find and Save are what set it to false.
        /// </summary>
        [SQLite.Ignore]
        [LiteDB.BsonIgnore]
        public bool IsNew { get; set; } = true;

        [LiteDB.BsonIgnore]
        [SQLite.Ignore]
        public string Icon
        {
            // Reading this can load the form from storage; it is null when no screen is found for
            // FormId.
            get { return FormScreen?.Icon; }
        }
        /// <summary>
        /// The entry's form: the one set, else the stored screen its FormId names.
        /// </summary>
        [SQLite.Ignore]
        [LiteDB.BsonIgnore]
        public FormScreen FormScreen { get { return _formScreen ?? (_formScreen = Screen.Get<FormScreen>(FormId)); } set { _formScreen = value; } }
        private FormScreen _formScreen;

        [LiteDB.BsonIgnore]
        [SQLite.Ignore]
        public List<FormStepResult> StepResults
        {
            get {
                // The JSV is parsed anew on every read, so edits to the returned list are lost
                // unless StepsJsv is set again.
                return string.IsNullOrEmpty(StepsJsv) ? null : StepsJsv.FromJsv<List<FormStepResult>>();
            }
        }

        [LiteDB.BsonIgnore]
        [SQLite.Ignore]
        public FormStepResult Result
        {
            get {
                // Parsed on every read like StepResults; null when ResultJsv is null or empty.
                return string.IsNullOrEmpty(ResultJsv) ? null : ResultJsv.FromJsv<FormStepResult>();
            }
        }

        [SQLite.Ignore]
        [LiteDB.BsonIgnore]
        public string DataDirectory
        {
            get {
                return GetDataDirectory(Id);
            }
        }

        [LiteDB.BsonIgnore]
        [SQLite.Ignore]
        public string InstanceXmlPath
        {
            get {
                return GetFilePath(Id, InstanceXmlFile);
            }
        }

        [LiteDB.BsonIgnore]
        [SQLite.Ignore]
        public string SubmissionXmlPath
        {
            get {
                return GetFilePath(Id, SubmissionXmlFile);
            }
        }

        [LiteDB.BsonIgnore]
        [SQLite.Ignore]
        public string GennedTemplatePath
        {
            get {
                return GetFilePath(Id, GennedTemplateFile);
            }
        }

        [SQLite.Ignore]
        [LiteDB.BsonIgnore]
        public List<FormAnswer> Answers
        {
            get {
                var path = GetFilePath(Id, AnswersFile);
                // answers.json is read on every access; a missing file gives null rather than an
                // empty list.
                return File.Exists(path) ? JsonConvert.DeserializeObject<List<FormAnswer>>(File.ReadAllText(path)) : null;
            }
        }


        public string StartTimeDisplay()
        {
            // Earlier year shows a short date, an earlier day this year shows month and day,
            // otherwise the time; e.g. a start on 10 March viewed on 12 March of the same year
            // takes the "M" form.
            if (StartTime.Year < DateTime.Now.Year)
                return StartTime.ToString("d");
            if (StartTime.DayOfYear < DateTime.Now.DayOfYear)
                return StartTime.ToString("M");
            return StartTime.ToString("t");
        }

        public string CompleteTimeDisplay()
        {
            // An unset CompleteTime is DateTime.MinValue, year 1, so it shows as a short date.
            if (CompleteTime.Year < DateTime.Now.Year)
                return CompleteTime.ToString("d");
            if (CompleteTime.DayOfYear < DateTime.Now.DayOfYear)
                return CompleteTime.ToString("M");
            return CompleteTime.ToString("t");
        }

        public override string ToString()
        {
            return DisplayTitle;
        }

        #region Methods
        // The files the program itself keeps in an entry's folder; every other file there is media.
        private const string InstanceXmlFile = "instance.xml";
        private const string SubmissionXmlFile = "submission.xml";
        private const string AnswersFile = "answers.json";
        private const string GennedTemplateFile = "template.html";
        /// <summary>
        /// GetFileList leaves these names out by default, so DeleteIrrelevantMediaFiles, which
        /// works from that list, never deletes them.
        /// </summary>
        private static readonly string[] InternalFiles = { InstanceXmlFile, SubmissionXmlFile, AnswersFile, GennedTemplateFile };

        /// <summary>
        /// A collection handle is fetched from DbHelper's connection on every use.
        /// </summary>
        private static ILiteCollection<FormEntry> Entries => DbHelper.GetConnection().Collection<FormEntry>();

        public static string GetDataDirectory(Guid entryId)
        {
            // Guid.ToString gives the hyphenated form, so an entry's folder is
            // ReStoreDirectory/FormEntries/<guid>.
            return Path.Combine(XPlatUtils.ReStoreDirectory, "FormEntries", entryId.ToString());
        }

        public static string GetFilePath(Guid entryId, string fileName)
        {
            return Path.Combine(GetDataDirectory(entryId), fileName);
        }

        public static string GetFileUrl(Guid entryId, string fileName)
        {
            // Gives a file URI for the path; GetFilePathFromUrl turns such a URI back into a local
            // path through Uri.LocalPath.
            return new Uri(GetFilePath(entryId, fileName)).AbsoluteUri;
        }

        public static string GetFilePathFromUrl(string url)
        {
            return new Uri(url).LocalPath;
        }

        public static void DeleteIrrelevantMediaFiles(Guid entryId, List<string> relevantFileNames)
        {
            // Names are matched with List.Contains, which is exact and case-sensitive, so
            // "Photo.jpg" is deleted if only "photo.jpg" is listed.
            foreach (var name in GetFileList(entryId).Where(n => !relevantFileNames.Contains(n)))
                File.Delete(GetFilePath(entryId, name));
        }

        /// <summary>
        /// The names of the files in the entry's folder; without the program's own files unless
        /// ignoreInternals is false.
        /// </summary>
        public static List<string> GetFileList(Guid entryId, bool ignoreInternals = true)
        {
            var dir = GetDataDirectory(entryId);
            // A folder not yet made gives an empty list instead of an exception.
            if (!Directory.Exists(dir))
                return new List<string>();
            return Directory.GetFiles(dir).Select(Path.GetFileName)
                .Where(n => !ignoreInternals || !InternalFiles.Contains(n)).ToList();
        }

        public FormEntryData ToDTO()
        {
            // The submission XML is preferred over the instance XML; if neither file exists,
            // XmlData is null.
            var xmlPath = File.Exists(SubmissionXmlPath) ? SubmissionXmlPath : InstanceXmlPath;
            // DeviceId and UserId come from the current AppConfig user, not from the entry;
            // FileNames holds media only, and an empty TaskId is sent as null.
            return new FormEntryData
            {
                Id = Id,
                ProviderId = ProviderId,
                FormId = FormId,
                ScreenKey = ScreenKey,
                DeviceId = AppConfig.User.DeviceIdPlain,
                UserId = AppConfig.User.Id,
                Latitude = Latitude,
                Longitude = Longitude,
                StartTime = StartTime,
                CompleteTime = CompleteTime,
                XmlData = File.Exists(xmlPath) ? File.ReadAllText(xmlPath) : null,
                FileNames = GetFileList(Id),
                EmailTo = EmailTo,
                StepsJsv = StepsJsv,
                StepResult = Result,
                TaskId = TaskId == Guid.Empty ? (Guid?)null : TaskId
            };
        }

        public static FormEntry Get(Guid entryId)
        {
            // FindById gives null for an unknown id, in which case nothing is marked.
            var entry = Entries.FindById(entryId);
            if (entry != null)
                entry.IsNew = false;
            return entry;
        }

        public static FormEntry New(int providerId, FormScreen defn)
        {
            return new FormEntry
            {
                Id = Guid.NewGuid(),
                ProviderId = providerId,
                ScreenKey = defn.ScreenKey,
                FormId = defn.Id,
                FormScreen = defn,
                DisplayTitle = defn.Name,
                StartTime = DateTime.Now,
                IsComplete = false
            };
        }

        /// <summary>
        /// The entries found, the one saved last first.
        /// </summary>
        private static List<FormEntry> Find(System.Linq.Expressions.Expression<Func<FormEntry, bool>> where)
        {
            // The store query applies the filter, and the newest-saved-first ordering is then done
            // in memory.
            var entries = Entries.Find(where).OrderByDescending(e => e.SavedDateTime).ToList();
            entries.ForEach(e => e.IsNew = false);
            return entries;
        }

        public static List<FormEntry> GetEntries(bool isComplete)
        {
            return Find(e => e.IsComplete == isComplete);
        }


        public static List<FormEntry> GetEntries(Guid screenKey, bool isComplete)
        {
            return Find(e => e.ScreenKey == screenKey && e.IsComplete == isComplete);
        }

        public static List<FormEntry> GetForFormKey(Guid formKey, bool isComplete)
        {
            // formKey is matched against ScreenKey, not FormId; GetForForm is the FormId query.
            return GetEntries(formKey, isComplete);
        }

        public static List<FormEntry> GetForForm(Guid formId, bool isComplete)
        {
            return Find(e => e.FormId == formId && e.IsComplete == isComplete);
        }

        public static List<FormEntry> GetForTask(Guid taskId, int activitySeqNo)
        {
            return Find(e => e.TaskId == taskId && e.ActivitySeqNo == activitySeqNo);
        }
        

        /// <summary>
        /// Stores the entry (new or changed) and makes its folder.
        /// </summary>
        public void Save()
        {
            SavedDateTime = DateTime.Now;
            // CompleteTime is set only on the first save after completion while it is unset, so
            // later saves keep the original time.
            if (IsComplete && CompleteTime == DateTime.MinValue)
                CompleteTime = SavedDateTime;
            // CreateDirectory does nothing when the folder exists, so saving again is harmless;
            // the folder exists before the record is stored.
            Directory.CreateDirectory(DataDirectory);
            Entries.Upsert(this);
            IsNew = false;
        }


        public void Delete(bool clearDataFiles)
        {
            // The record is removed first; without clearDataFiles the folder and its files stay on
            // disk.
            Entries.Delete(Id);
            if (clearDataFiles)
                DataDirectory.DeleteDirectory();
        }


        /// <summary>
        /// Stores a completed entry downloaded from the service, with its instance XML.
        /// </summary>
        public static FormEntry FromDownload(FormEntryData data, TaskActivity activity)
        {
            // TaskId is taken from data, then from the activity, then falls back to Guid.Empty;
            // with no activity ActivitySeqNo is 0.
            var entry = new FormEntry
            {
                Id = data.Id,
                ProviderId = data.ProviderId,
                FormId = data.FormId,
                ScreenKey = data.ScreenKey,
                Latitude = data.Latitude,
                Longitude = data.Longitude,
                StartTime = data.StartTime,
                CompleteTime = data.CompleteTime,
                EmailTo = data.EmailTo,
                StepsJsv = data.StepsJsv,
                ResultJsv = data.StepResult?.ToJsv(),
                TaskId = data.TaskId ?? activity?.TaskId ?? Guid.Empty,
                ActivitySeqNo = activity?.SeqNo ?? 0,
                IsComplete = true
            };
            // Save runs first because it creates the folder that the XML file is written into.
            entry.Save();
            if (data.XmlData != null)
                File.WriteAllText(entry.InstanceXmlPath, data.XmlData);
            return entry;
        }
        #endregion
    }
}
