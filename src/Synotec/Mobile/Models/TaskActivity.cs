/*
 * Keeps one step of a task as a database row, read and written through DatabaseManager and marked
 * for both SQLite and LiteDB mapping. Rows are looked up by TaskId and SeqNo, and FromDownload
 * turns a downloaded TaskActivityData into a row and inserts it at once. Properties marked Ignore
 * are not stored: most read or write a stored column under another name, and the rest are derived
 * from ActivityType. For a ReadDoc activity, ToString parses Details back into TaskActivityData to
 * count the files that have been downloaded.
 */
using Synotec.Common;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Common.ServiceModel.Screens;
using LiteDB;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Synotec.Mobile.Models
{
    public class TaskActivity : IDisplayable
    {
        /// <summary>
        /// The database assigns Id on insert, so it stays 0 until Create runs; Get finds rows by
        /// TaskId and SeqNo instead.
        /// </summary>
        [SQLite.AutoIncrement]
        [SQLite.PrimaryKey]
        [BsonId]
        public int Id { get; set; }
        public int SeqNo { get; set; }
        [SQLite.Indexed]
        public Guid TaskId { get; set; }
        public TaskActivityType ActivityType { get; set; }
        public string Details { get; set; }
        public Guid RelatedId { get; set; }
        public Guid OutcomeId { get; set; }
        public DateTime CompleteTime { get; set; }
        public string Icon { get; set; }
        public string ETag { get; set; }
        /// <summary>
        /// An activity counts as complete unless the download or a caller sets this to false.
        /// </summary>
        public bool IsComplete { get; set; } = true;

        /// <summary>
        /// The names the task screens use for this activity's id, completion, form and source.
        /// </summary>
        [SQLite.Ignore]
        [BsonIgnore]
        public int ActivityId => Id;

        [SQLite.Ignore]
        [BsonIgnore]
        public bool Completed
        {
            get { return IsComplete; }
            set { IsComplete = value; }
        }

        [SQLite.Ignore]
        [BsonIgnore]
        public DateTime CompletedDate
        {
            get { return CompleteTime; }
            set { CompleteTime = value; }
        }

        [SQLite.Ignore]
        [BsonIgnore]
        public string FormName => Details;

        [SQLite.Ignore]
        [BsonIgnore]
        public Guid SourceGuid => RelatedId;

        /// <summary>
        /// Notes the user wrote on the activity, and the values its form was opened with.
        /// </summary>
        public string Headers { get; set; }

        /// <summary>
        /// FormValues is not stored, so a row read back from the database has it null.
        /// </summary>
        [SQLite.Ignore]
        [BsonIgnore]
        public string FormValues { get; set; }

        [SQLite.Ignore]
        [BsonIgnore]
        public bool HasFields => ActivityType == TaskActivityType.FillOutForm;

        [SQLite.Ignore]
        [BsonIgnore]
        public bool IsRequired => ActivityType == TaskActivityType.FillOutForm;

        /// <summary>
        /// A form activity of a task done at a place takes the device's position first.
        /// </summary>
        [SQLite.Ignore]
        [BsonIgnore]
        public bool HasQuestionsWithLocations => HasFields && Task.Get(TaskId) is Task t && (t.CompleteAtLat != 0 || t.CompleteAtLon != 0);

        [SQLite.Ignore]
        [BsonIgnore]
        public string Subtitle
        {
            get
            {
                switch (ActivityType)
                {
                    case TaskActivityType.Instruction:
                        return "???";
                    default:
                        return null;
                }
            }
        }

        public override string ToString()
        {
            var s =  $"{SeqNo} {TaskId} {ActivityType} Complete: {CompleteTime}";
            switch (ActivityType)
            {
                case TaskActivityType.ReadDoc:
                    return s +  " - Files downloaded: " + GetFileDownloadStats();
                case TaskActivityType.FillOutForm:
                    return s +  " " + Details;
                case TaskActivityType.Instruction:
                    return s +  " " + Details;
                default:
                    return s;
            }
        }

        /// <summary>
        /// Returns null when no row matches; if several rows share the pair, the first one the
        /// query returns wins.
        /// </summary>
        public static TaskActivity Get(Guid taskId, int seqNo)
        {
            return DatabaseManager.Query<TaskActivity>("select * from TaskActivity where taskId = ? and seqNo = ?", taskId, seqNo).FirstOrDefault();
        }

        public static List<TaskActivity> GetActivities(Guid taskId)
        {
            return DatabaseManager.Query<TaskActivity>("select * from TaskActivity where taskId = ?", taskId);
        }

        public static IEnumerable<TaskActivity> GetActivities(IEnumerable<Guid> taskIds, TaskActivityType? type = null)
        {
            // Every TaskActivity row is loaded and then filtered in memory, with taskIds searched
            // once per row. The returned sequence is lazy, so the filtering runs each time the
            // caller enumerates it.
            var activities = DatabaseManager.Query<TaskActivity>("SELECT * FROM TaskActivity");
            var filtered = activities.Where(a => taskIds.Contains(a.TaskId));

            // A null type keeps every activity of the given tasks; otherwise only activities of
            // that type are kept.
            if (type != null)
                return filtered.Where(a => a.ActivityType == type);

            return filtered;
        }

        /// <summary>
        /// Stores a downloaded activity of the given task.
        /// </summary>
        public static TaskActivity FromDownload(Guid taskId, TaskActivityData data)
        {
            // Icon and Headers are not copied from the download and stay unset.
            var activity = new TaskActivity
            {
                TaskId = taskId,
                SeqNo = data.SeqNo,
                ActivityType = data.ActivityType,
                Details = data.Details,
                RelatedId = data.RelatedId,
                OutcomeId = data.OutcomeId,
                CompleteTime = data.CompleteTime,
                IsComplete = data.IsComplete,
                ETag = data.ETag
            };
            activity.Create();
            return activity;
        }

        public void Create()
        {
            DatabaseManager.Create(this);
        }

        public void Update()
        {
            DatabaseManager.Update(this);
        }

        public static void DeleteForTask(Guid taskId)
        {
            // Each row is deleted one by one, and a task with no activities deletes nothing.
            var list = TaskActivity.GetActivities(taskId);
            foreach(var a in list)
            {
                DatabaseManager.Delete(a);
            }
        }

        public TaskActivityData ToDTO()
        {
            // Details must hold the JSON of a TaskActivityData for this to work.
            return JsonConvert.DeserializeObject<TaskActivityData>(Details);
        }

        public (int total, int downloaded) GetFileDownloadStats()
        {
            var filesTotal = 0;
            var filesDownloaded = 0;

            // Takes the first form folder and, within it, the first form that is being completed;
            // First throws if either one is missing.
            var fldr = ToDTO().Forms.First();
            var form = fldr.Forms.First(f => f.State == FormState.BeingCompleted);
            // Only elements whose value is a sequence of DSFile are counted. Each such element
            // replaces the totals, so the result comes from the last one: an element with 3 files,
            // 2 of them with a FilePath, gives (3, 2).
            foreach (var f in form.Elements)
            {
                if (f.Value is IEnumerable<DSFile> files)
                {
                    filesTotal = files.Count<DSFile>();
                    // A file counts as downloaded once its FilePath is set.
                    filesDownloaded = files.Count<DSFile>(f1 => f1.FilePath != null);
                }
            }

            return (filesTotal, filesDownloaded);
        }
    }
}
