/*
 * Keeps a mobile work task as one stored record: the fields the service sends, a few kept only on
 * the device, and computed views for the screens, which are marked to stay out of both the SQLite
 * and LiteDB mappings. Downloaded TaskData enters through FromDownload, which inserts or
 * overwrites the stored row and then adds activities not yet stored; ToDTO turns the record back
 * into TaskData. The data methods reach storage through DataCollector.Instance, opened in a using
 * block around each use. A task's files live in a folder named after its Id under the collector's
 * data directory, and UploadFiles merges the service's file list with what sits in that folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Synotec.Common;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile.ViewModels;
using Synotec.Mobile.Workers;
using LiteDB;
using ServiceStack;
using Serilog;
using SQLite;

namespace Synotec.Mobile.Models
{
    public class Task : IDisplayable 
    {
        /// <summary>
        /// Id is the key in both stores (PrimaryKey for SQLite, BsonId for LiteDB); FromDownload
        /// matches service data on it, and it names the task's file folder.
        /// </summary>
        [PrimaryKey, BsonId]
        public Guid Id { get; set; }
        public int ProviderId { get; set; }
        public Guid AppUserId { get; set; }
        public string Name { get; set; }
        public string ExternalId { get; set; }
        public TaskStatus Status { get; set; }
        public string Icon { get; set; }
        public string FilesJsv { get; set; }
        public DateTime StartBy { get; set; }
        public DateTime CompleteBy { get; set; }
        public string CompleteAtText { get; set; }
        public double CompleteAtLat { get; set; }
        public double CompleteAtLon { get; set; }
        public int PerformWithin { get; set; }
        public string AdditionalInfo { get; set; }
        public string UserNotes { get; set; }
        /// <summary>
        /// All five flags start true on a new Task; FromDownload overwrites them, falling back to
        /// true where the service leaves AutoComplete, UserCanReassign or UserMustClaim null.
        /// </summary>
        public bool UserCanReject { get; set; } = true;
        public bool UserMustClaim { get; set; } = true;
        public bool UserCanReassign { get; set; } = true;
        public bool DisableNotes { get; set; } = true;
        public bool AutoComplete { get; set; } = true;
        public string StatusReason { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime CompleteTime { get; set; }
        public double ActualCompleteLat { get; set; }
        public double ActualCompleteLon { get; set; }
        public string ETag { get; set; }

        /// <summary>
        /// Parsed from the JSV text on every read, so changes made to the returned list are not
        /// written back to FilesJsv; null when FilesJsv is null.
        /// </summary>
        [Ignore]
        [BsonIgnore]
        public List<TaskFileData> Files => this.FilesJsv?.FromJsv<List<TaskFileData>>();

        private int _assignedUserId;

        /// <summary>
        /// The device user holding the task: the one who claimed it here, else (the service lists
        /// only the user's own tasks and unassigned ones) the signed-in user for a task that
        /// carries an AppUserId; 0 while nobody holds it.
        /// </summary>
        public int AssignedUserId
        {
            // Worked through: a stored value of 7 returns 7; a stored 0 with an empty AppUserId
            // returns 0; a stored 0 with a set AppUserId returns the signed-in user's Id, say 42,
            // or 0 when no user is signed in.
            get { return _assignedUserId != 0 || this.AppUserId == Guid.Empty ? _assignedUserId : AppConfig.User?.Id ?? 0; }
            set { _assignedUserId = value; }
        }

        /// <summary>
        /// Exposes ProviderId under a second name without storing it twice; Description and
        /// CreatedOn below do the same for AdditionalInfo and StartBy.
        /// </summary>
        [Ignore]
        [BsonIgnore]
        public int OrganisationId => this.ProviderId;

        /// <summary>
        /// What the task screens show and keep of a task besides its service data: when it was
        /// claimed, updated and by whom, and whether it has left the user's list.
        /// </summary>
        public DateTime? ClaimedOn { get; set; }

        public DateTime UpdatedOn { get; set; }

        public bool Deleted { get; set; }

        public string AssignedUsername { get; set; }

        public string ClaimedByUsername { get; set; }

        public string CreatedByUsername { get; set; }

        [Ignore]
        [BsonIgnore]
        public string Description => this.AdditionalInfo;

        [Ignore]
        [BsonIgnore]
        public DateTime CreatedOn => this.StartBy;

        private List<TaskActivity> _taskActivities;

        /// <summary>
        /// A list assigned here wins; while the backing field is null, each read loads the task's
        /// activities again through Activities, and assigning null falls back to that.
        /// </summary>
        [Ignore]
        [BsonIgnore]
        public List<TaskActivity> TaskActivities
        {
            get { return _taskActivities ?? this.Activities; }
            set { _taskActivities = value; }
        }

        [Ignore]
        [BsonIgnore]
        public List<TaskActivity> Activities => TaskActivity.GetActivities(this.Id);

        /// <summary>
        /// The task's files: those the service holds (ServerUri set) and those picked here, kept in
        /// the task's data directory until they are sent.
        /// </summary>
        [Ignore]
        [BsonIgnore]
        public List<TaskUploadFile> UploadFiles
        {
            get
            {
                // Each service-listed file gets a local path and a download address, e.g. "site
                // plan.pdf" gives Filename=site%20plan.pdf after escaping; when FilesJsv is null
                // the list starts empty.
                var files = (this.Files ?? new List<TaskFileData>()).Select(f => new TaskUploadFile
                {
                    Name = f.Name,
                    LocalPath = this.GetFilePath(f.Name),
                    ServerUri = ServiceClient.UrlDownload + "?Id=" + this.Id + "&Type=" + TransferType.TaskFile + "&Filename=" + Uri.EscapeDataString(f.Name)
                }).ToList();
                // Only the folder's top level is read, and names already listed by the service are
                // left out, so with "a.pdf" listed and "a.pdf" and "b.jpg" on disk the result is
                // a.pdf with a ServerUri and b.jpg without one; the name match is case-sensitive.
                if (Directory.Exists(this.DataDirectory))
                    files.AddRange(Directory.GetFiles(this.DataDirectory).Select(f => Path.GetFileName(f)).Where(n => files.All(f => f.Name != n))
                        .Select(n => new TaskUploadFile { Name = n, LocalPath = this.GetFilePath(n) }));
                return files;
            }
        }

        /// <summary>
        /// Only a task still in Sent status whose StartBy has passed counts; an InProgress or
        /// Completed task is never overdue.
        /// </summary>
        [BsonIgnore]
        [Ignore]
        public bool IsOverdue => this.Status == TaskStatus.Sent && this.StartBy < DateTime.Now;

        [Ignore]
        [BsonIgnore]
        public string StartByTimeText => this.StartBy.ToString("H:mm");

        [BsonIgnore]
        [Ignore]
        public string StartByText
        {
            get
            {
                // A start on today's date shows only the short time, another day shows short date
                // and time, both in the current culture; CompleteAtText is appended after " @ "
                // when it has any non-blank text.
                if (this.StartBy.Date == DateTime.Now.Date)
                    return string.IsNullOrWhiteSpace(this.CompleteAtText)
                        ? $"{this.StartBy:t}"
                        : $"{this.StartBy:t} @ {this.CompleteAtText}";
                return string.IsNullOrWhiteSpace(this.CompleteAtText)
                    ? $"{this.StartBy:g}"
                    : $"{this.StartBy:g} @ {this.CompleteAtText}";
            }
        }


        [Ignore]
        [BsonIgnore]
        public string CompleteByTimeText => this.CompleteBy.ToString("H:mm");

        [Ignore]
        [BsonIgnore]
        public string CompleteByText
        {
            get
            {
                // Same rule as StartByText, applied to CompleteBy.
                if (this.CompleteBy.Date == DateTime.Now.Date)
                    return string.IsNullOrWhiteSpace(this.CompleteAtText)
                        ? $"{this.CompleteBy:t}"
                        : $"{this.CompleteBy:t} @ {this.CompleteAtText}";
                return string.IsNullOrWhiteSpace(this.CompleteAtText)
                    ? $"{this.CompleteBy:g}"
                    : $"{this.CompleteBy:g} @ {this.CompleteAtText}";
            }
        }


        /// <summary>
        /// Resolves to the collector's data directory, then the tasks folder, then the Id in its
        /// hyphenated form; it is recomputed on each read.
        /// </summary>
        [Ignore]
        [BsonIgnore]
        public string DataDirectory => Path.Combine(DataCollector.Instance.DataDirectory.FullName, DataCollector.TASKS_DIRECTORY, this.Id.ToString());

        public string GetFilePath(string fileName)
        {
            // Path.Combine only joins the parts; nothing here checks that the file exists.
            return Path.Combine(this.DataDirectory, fileName);
        }

        public override string ToString()
        {
            return this.Name;
        }

        /// <summary>
        /// Copies the picked file into the task's data directory and queues it for upload.
        /// </summary>
        public void QueueUpload(string pickedPath)
        {
            // CreateDirectory does nothing when the folder already exists, so repeated picks are
            // fine.
            Directory.CreateDirectory(this.DataDirectory);
            var name = Path.GetFileName(pickedPath);
            // The copy must be in place before scheduling, since only the file name and the folder
            // are passed on; picking another file with the same name replaces the earlier copy.
            File.Copy(pickedPath, this.GetFilePath(name), true);
            TransferScheduler.TaskFileUpload(new List<string> { name }, this.Id, this.ProviderId, this.DataDirectory, AppSettings.UploadPriority);
        }

        public static Task Get(Guid taskId)
        {
            // Returns null when no stored task has this Id.
            using (var dataCollector = DataCollector.Instance)
                return dataCollector.Tasks.FirstOrDefault(t => t.Id == taskId);
        }

        public static EnhancedObservableCollection<Task> GetTasks(bool activeOnly)
        {
            // "Active" means Sent or InProgress. IsFormEntryRequiredForActiveTasks uses the same
            // rule, so keep the two in step.
            using (var dataCollector = DataCollector.Instance)
                return new EnhancedObservableCollection<Task>(activeOnly ? dataCollector.Tasks.Where(t => t.Status == Synotec.Common.TaskStatus.Sent || t.Status == Synotec.Common.TaskStatus.InProgress) : dataCollector.Tasks);
        }

        public void Create()
        {
            // Writes the whole record, device-only fields such as ClaimedOn and Deleted included.
            using (var dataCollector = DataCollector.Instance)
                dataCollector.Tasks.Insert(this);
        }

        public void Update()
        {
            using (var dataCollector = DataCollector.Instance)
                dataCollector.Tasks.Update(this);
        }

        public void Delete()
        {
            // Removes the row by Id only; the task's folder and its activities are not touched
            // here.
            using (var dataCollector = DataCollector.Instance)
                dataCollector.Tasks.Delete(this.Id);
        }

        public void CompleteTask()
        {
            using (var dataCollector = DataCollector.Instance)
            {
                // Status and CompleteTime are set before Update, so the stored row carries them;
                // CompleteTime is local device time.
                this.Status = TaskStatus.Completed;
                this.CompleteTime = DateTime.Now;
                this.Update();
            }
        }

        public static bool FromDownload(TaskData data, int priority)
        {
            try
            {
                using (var dataCollector = DataCollector.Instance)
                {

                    // A task already stored is updated in place rather than inserted again, which
                    // keeps its device-only fields.
                    var task = dataCollector.Tasks.FirstOrDefault(t => t.Id == data.Id);

                    if (task == null)
                    {
                         // A new row copies every service field; ClaimedOn, UpdatedOn, Deleted,
                         // the three usernames and the assigned-user field keep their defaults.
                         task = new Task
                         {
                             Id = data.Id,
                             AppUserId = data.AppUserId,
                             AutoComplete = data.AutoComplete ?? true,
                             DisableNotes = data.DisableNotes,
                             UserCanReassign = data.UserCanReassign ?? true,
                             UserCanReject = data.UserCanReject,
                             UserMustClaim = data.UserMustClaim ?? true,
                             AdditionalInfo = data.AdditionalInfo,
                             Icon = data.Icon,
                             Name = data.Name,
                             CompleteAtText = data.CompleteAtText,
                             CompleteBy = data.CompleteBy,
                             ETag = data.ETag,
                             ExternalId = data.ExternalId,
                             FilesJsv = data.Files.ToJsv(),
                             PerformWithin = data.PerformWithin,
                             ProviderId = data.ProviderId,
                             StartBy = data.StartBy,
                             Status = data.Status,
                             StatusReason = data.StatusReason,
                             UserNotes = data.UserNotes,
                             CompleteAtLat = data.CompleteAtLat,
                             CompleteAtLon = data.CompleteAtLon,
                             ActualCompleteLat = data.ActualCompleteLat,
                             ActualCompleteLon = data.ActualCompleteLon,
                             CompleteTime = data.CompleteTime,
                             StartTime = data.StartTime
                         };
                         task.Create();
                    }
                    else
                    {
                        // Every service field is overwritten, but Id and the device-only fields
                        // are not assigned, so a local claim or deletion mark survives a refresh.
                        task.AppUserId = data.AppUserId;
                        task.AutoComplete = data.AutoComplete ?? true;
                        task.DisableNotes = data.DisableNotes;
                        task.UserCanReassign = data.UserCanReassign ?? true;
                        task.UserCanReject = data.UserCanReject;
                        task.UserMustClaim = data.UserMustClaim ?? true;
                        task.AdditionalInfo = data.AdditionalInfo;
                        task.Icon = data.Icon;
                        task.Name = data.Name;
                        task.CompleteAtText = data.CompleteAtText;
                        task.CompleteBy = data.CompleteBy;
                        task.ETag = data.ETag;
                        task.ExternalId = data.ExternalId;
                        task.FilesJsv = data.Files.ToJsv();
                        task.PerformWithin = data.PerformWithin;
                        task.ProviderId = data.ProviderId;
                        task.StartBy = data.StartBy;
                        task.Status = data.Status;
                        task.StatusReason = data.StatusReason;
                        task.UserNotes = data.UserNotes;
                        task.CompleteAtLat = data.CompleteAtLat;
                        task.CompleteAtLon = data.CompleteAtLon;
                        task.ActualCompleteLat = data.ActualCompleteLat;
                        task.ActualCompleteLon = data.ActualCompleteLon;
                        task.CompleteTime = data.CompleteTime;
                        task.StartTime = data.StartTime;
                        task.Update();
                    }

                    // Activities already stored are skipped, not refreshed. Only activities with a new
                    // SeqNo in the task are imported.
                    foreach (var actData in data.Activities.Where(a => !dataCollector.TaskActivities.Any(ta => ta.TaskId == data.Id && ta.SeqNo == a.SeqNo)))
                        TaskActivity.FromDownload(data.Id, actData);
                }
                
                // True means the task and any new activities were stored.
                return true;
            }
            catch (Exception e)
            {
                // Any failure, a missing activity list included, is logged and reported as false
                // instead of being thrown; writes made before the failure are not undone.
                Log.Error(e, "Error storing downloaded task");
                return false;
            }
        }

        public static bool IsFormEntryRequiredForActiveTasks(Guid formEntryId)
        {
            var taskActivitiesForEntry = new List<TaskActivity>();
            // The matching activities are copied into a list while the collector is open, so the
            // later loop does not read from a disposed collector.
            using (var dataCollector = DataCollector.Instance)
                taskActivitiesForEntry.AddRange(dataCollector.TaskActivities.Where(ta => ta.OutcomeId == formEntryId));

            foreach (var taskActivity in taskActivitiesForEntry)
            {
                using (var dataCollector = DataCollector.Instance)
                {
                    // Returns at the first linked task that is Sent or InProgress: an entry used
                    // by task A (Completed) and task B (InProgress) gives true, while an entry
                    // with no activities, or whose tasks are gone, gives false.
                    var task = dataCollector.Tasks.FirstOrDefault(t => t.Id == taskActivity.TaskId);
                    if (task != null && (task.Status == TaskStatus.Sent || task.Status == TaskStatus.InProgress))
                        return true;
                }
            }

            return false;
        }

        public TaskData ToDTO()
        {
            // Mirrors the fields FromDownload reads, so a round trip keeps them; the device-only
            // fields are not sent, Files is parsed again from FilesJsv, and activities are
            // reloaded from storage through Activities, ignoring any list assigned to
            // TaskActivities.
            return new TaskData
            {
                Id = this.Id,
                AppUserId = this.AppUserId,
                AutoComplete = this.AutoComplete,
                DisableNotes = this.DisableNotes,
                UserCanReassign = this.UserCanReassign,
                UserCanReject = this.UserCanReject,
                UserMustClaim = this.UserMustClaim,
                AdditionalInfo = this.AdditionalInfo,
                Icon = this.Icon,
                Name = this.Name,
                CompleteAtText = this.CompleteAtText,
                CompleteBy = this.CompleteBy,
                ETag = this.ETag,
                ExternalId = this.ExternalId,
                Files = this.Files,
                PerformWithin = this.PerformWithin,
                ProviderId = this.ProviderId,
                StartBy = this.StartBy,
                Status = this.Status,
                StatusReason = this.StatusReason,
                UserNotes = this.UserNotes,
                CompleteAtLat = this.CompleteAtLat,
                CompleteAtLon = this.CompleteAtLon,
                ActualCompleteLat = this.ActualCompleteLat,
                ActualCompleteLon = this.ActualCompleteLon,
                CompleteTime = this.CompleteTime,
                StartTime = this.StartTime,
                Activities = this.Activities.Select(a => new TaskActivityData { SeqNo = a.SeqNo, ActivityType = a.ActivityType, Details = a.Details, RelatedId = a.RelatedId, OutcomeId = a.OutcomeId, CompleteTime = a.CompleteTime, IsComplete = a.IsComplete, ETag = a.ETag }).ToList()
            };
        }
    }

    /// <summary>
    /// A file of a task: its name, where it is kept here and, once the service holds it, where
    /// it is fetched from.
    /// </summary>
    public class TaskUploadFile
    {
        public string Name { get; set; }
        public string LocalPath { get; set; }
        /// <summary>
        /// Set only for files the service lists; a file found only in the task folder has it null.
        /// </summary>
        public string ServerUri { get; set; }
    }
}
