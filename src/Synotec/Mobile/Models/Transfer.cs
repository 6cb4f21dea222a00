using Synotec.Common;
using Synotec.Common.ServiceModel.Mobile;
using System;
using System.Collections.Generic;
using LiteDB;
using System.Linq;
using ServiceStack;
using Synotec.Mobile.Workers;

namespace Synotec.Mobile.Models
{
    /// <summary>
    /// One queued upload or download. Status moves Pending to InProgress to Transferred, or to
    /// Error.
    /// </summary>
    public class Transfer
    {
        /// <summary>
        /// Realtime sits well above the background levels, so a minPriority of 10 skips all
        /// background work.
        /// </summary>
        public const int PRIORITY_REALTIME = 10;
        public const int PRIORITY_BG_HIGH = 3;
        public const int PRIORITY_BG_NORMAL = 2;
        public const int PRIORITY_BG_LOW = 1;

        [SQLite.PrimaryKey]
        [SQLite.AutoIncrement]
        [BsonId]
        public int Id { get; set; }
        public TransferType TransferType { get; set; } //What type of object these are - DSFile, TaskActivity, Personal Info
        public int ProviderId { get; set; } //Can be used for multi-provider support
        public Guid TypeId { get; set; } //Whats the Id of the DSFile or TaskActivity etc
        public int Attempts { get; set; } //How many times have we tried and failed
        public TransferStatus TransferStatus { get; set; } //The status. Is this awaiting transfer/ transferred etc.
        public DateTime TransferStart { get; set; } //When did I start downloading
        public DateTime TransferEnd { get; set; } //When did I finish
        public int Priority { get; set; } //Higher values are processed first
        public string LastError { get; set; } //Track the last error for later
        public string FilePath { get; set; } //For a DSFile this is the local relative path for the file
        public string Url { get; set; } //The URL to transfer (uploads) or the location to put the file (downloads)
        public string Details { get; set; } //JSON object that contains the source and destination in relative URI
        public DateTime ScheduleTime { get; set; } //When a failed transfer is due again
        public ServiceErrorResponseCode ErrorCode { get; set; } //What the service answered when it refused
        public ServiceClient.ReqType ReqType { get; set; } //How Url is called

        /// <summary>
        /// A provider file (Entity "Provider", Item its id, Action the file: Icon, Letterhead), reached at Uri.
        /// </summary>
        [SQLite.Ignore]
        public string Entity { get; set; }
        [SQLite.Ignore]
        public string Item { get; set; }
        [SQLite.Ignore]
        public string Action { get; set; }
        [SQLite.Ignore]
        public string Uri => $"{ServiceClient.UrlDownload.TrimStart('/')}{ServiceClient.GetServiceClientParams()}&Type={Entity}File&Filename={Item}-{Action}";

        /// <summary>
        /// Queues the transfer to run.
        /// </summary>
        public static void Enqueue(Transfer transfer)
        {
            transfer.TransferStatus = TransferStatus.Pending;
            transfer.Create();
        }

        /// <summary>
        /// Queues the transfer unless one of its type for the same item is already waiting or running.
        /// </summary>
        public static void EnqueueIfNew(Transfer transfer)
        {
            var queued = DatabaseManager.Query<Transfer>("SELECT * FROM Transfer WHERE transferType = ? and typeId = ? and (transferStatus = ? or transferStatus = ?)",
                                                          transfer.TransferType, transfer.TypeId, TransferStatus.Pending, TransferStatus.InProgress);
            if (!queued.Any(t => t.Url == transfer.Url && t.FilePath == transfer.FilePath))
                Enqueue(transfer);
        }

        private static Transfer Create(TransferType type, Guid typeId, int priority, string path, ServiceClient.ReqType reqType = ServiceClient.ReqType.Post)
        {
            return new Transfer
            {
                TransferType = type,
                TypeId = typeId,
                Priority = priority,
                Url = AppConfig.Settings.ApiServiceUrl + path,
                ReqType = reqType,
                ScheduleTime = DateTime.Now
            };
        }

        public static Transfer CreateUserContentSearch(int priority)
        {
            return Create(TransferType.UserContentSearch, Guid.Empty, priority, ServiceClient.UrlUserContent);
        }

        public static Transfer CreateUserTaskSearch(int priority)
        {
            return Create(TransferType.UserTaskSearch, Guid.Empty, priority, ServiceClient.UrlTaskSearch);
        }

        /// <summary>
        /// One data source (id), or all of them when id is null. Details holds true when every row is to be replaced.
        /// </summary>
        public static Transfer CreateDataSourceRequest(int priority, Guid? id = null, bool replaceAllRows = false)
        {
            var t = Create(TransferType.DataSources, id ?? Guid.Empty, priority, ServiceClient.UrlTransferDSBatchDownload);
            t.Details = replaceAllRows.ToString();
            return t;
        }

        public static Transfer CreateFormEntryTransaction(Guid entryId, int priority)
        {
            return Create(TransferType.FormEntry, entryId, priority, ServiceClient.UrlFormEntry);
        }

        /// <summary>
        /// The entry's files (names relative to dataDirectory, listed in Details) are uploaded in parts.
        /// </summary>
        public static Transfer CreateFormEntryFileUpload(List<string> fileNames, Guid entryId, int providerId, int priority, string dataDirectory, TransferStatus status)
        {
            var t = Create(TransferType.FormEntryFileUp, entryId, priority, ServiceClient.UrlUpload);
            t.ProviderId = providerId;
            t.FilePath = dataDirectory;
            t.Details = fileNames.ToJsv();
            t.TransferStatus = status;
            return t;
        }

        public static Transfer CreateTaskUpdateRequest(Task task)
        {
            return Create(TransferType.TaskUpdate, task.Id, AppSettings.UploadPriority, ServiceClient.UrlTaskUpdate);
        }

        /// <summary>
        /// Downloads the related item's file filePath (relative to dataDirectory) to the same place here.
        /// </summary>
        public static Transfer CreateFileDownload(string dataDirectory, string filePath, Guid relatedId, TransferType transferType, int priority, TransferStatus status)
        {
            var t = Create(transferType, relatedId, priority, ServiceClient.UrlDownload, ServiceClient.ReqType.Get);
            t.FilePath = System.IO.Path.Combine(dataDirectory, filePath);
            t.Details = filePath;
            t.TransferStatus = status;
            return t;
        }

        /// <summary>
        /// Highest priority wins, and ties go to the newest Id. With minPriority 3, only priorities
        /// 3 and 10 qualify.
        /// </summary>
        public static Transfer GetNextForProcessing(int minPriority)
        {
            var theTransfer = DatabaseManager.Query<Transfer>("SELECT * FROM Transfer WHERE transferStatus = ? and priority >= ?",
                                                                TransferStatus.Pending, minPriority).OrderByDescending(t => t.Priority).ThenByDescending( t => t.Id).FirstOrDefault();

            if (theTransfer != null)
            {
                // Saved as InProgress so the next call does not return the same entry.
                theTransfer.TransferStatus = TransferStatus.InProgress;
                theTransfer.Update();
            }

            return theTransfer;
        }
        /// <summary>
        /// Same order as above, but the status is left Pending; the caller must mark it itself.
        /// </summary>
        public static Transfer GetNextForProcessing(TransferType type)
        {
            return DatabaseManager.Query<Transfer>("SELECT * FROM Transfer WHERE transferStatus = ? and transferType = ? ORDER BY priority desc, id desc",
                                                TransferStatus.Pending, type).FirstOrDefault();
        }
        /// <summary>
        /// Ties go to the earliest TransferStart rather than the newest Id.
        /// </summary>
        public static Transfer GetFirstForProcessing(TransferType type)
        {
            return DatabaseManager.Query<Transfer>("SELECT * FROM Transfer WHERE transferStatus = ? and transferType = ? ORDER BY priority desc, transferStart asc",
                                                TransferStatus.Pending, type).FirstOrDefault();

        }

        /// <summary>
        /// Without ORDER BY, which of several matching rows comes back is not fixed.
        /// </summary>
        public static Transfer Get(Guid typeId, TransferType type)
        {
            return DatabaseManager.Query<Transfer>("SELECT * FROM Transfer WHERE transferType = ? and typeId = ?",
                                                type, typeId).FirstOrDefault();
        }
        public static List<Transfer> Get(TransferType type)
        {
            return DatabaseManager.Query<Transfer>("SELECT * FROM Transfer WHERE transferType = ?", type);
        }

        public void Create()
        {
            DatabaseManager.Create(this);
        }

        public void Update()
        {
            DatabaseManager.Update(this);
        }

        public void Delete()
        {
            DatabaseManager.Delete(this);
        }

        public static void UpdateStatus(TransferStatus from, TransferStatus to)
        {
            var items = DatabaseManager.Query<Transfer>("select * from Transfer where transferStatus = ?", from);
            foreach (var item in items)
            {
                item.TransferStatus = to;
                DatabaseManager.Update(item);
            }
        }
        /// <summary>
        /// Makes entries stuck in InProgress eligible again for GetNextForProcessing.
        /// </summary>
        public static void ResetInProgressToPending()
        {
            UpdateStatus(TransferStatus.InProgress, TransferStatus.Pending);
        }
        /// <summary>
        /// Attempts and LastError are left as they were.
        /// </summary>
        public static void ResetErrorsToPending()
        {
            UpdateStatus(TransferStatus.Error, TransferStatus.Pending);
        }

        public static void DeleteCompleted()
        {
            var items = DatabaseManager.Query<Transfer>("select * from Transfer where transferStatus = ?", TransferStatus.Transferred);
            foreach (var item in items)
            {
                DatabaseManager.Delete(item);
            }
        }

        /// <summary>
        /// Matches on TypeId across every TransferType and keeps only the row with this Id. An
        /// unsaved transfer (Id 0) therefore removes them all.
        /// </summary>
        public static void DeleteDuplicatesOf(Transfer transfer)
        {
            var items = DatabaseManager.Query<Transfer>("select * from Transfer where typeId = ?", transfer.TypeId);
            foreach (var item in items)
            {
                if (item.Id != transfer.Id)
                    DatabaseManager.Delete(item);
            }
        }

        /// <summary>
        /// Only transfers whose TypeId is the Id of a Hosted DSFile are removed.
        /// </summary>
        public static void DeleteHostedDS()
        {
            var items = DatabaseManager.Query<Transfer>("select Transfer.* from Transfer  inner join DSFile on DSFile.Id = Transfer.TypeId where DSFile.FileCategory = ?",
                                                        Common.ServiceModel.Forms.FileTypes.Hosted);
            foreach (var item in items)
                DatabaseManager.Delete(item);
        }

        /// <summary>
        /// Matches on TypeId, not Id.
        /// </summary>
        public static void DeleteByTransferId(Guid typeId)
        {
            var items = DatabaseManager.Query<Transfer>("SELECT * FROM Transfer WHERE TypeId = ?", typeId);
            foreach (var item in items)
                DatabaseManager.Delete(item);
        }
    }
}
