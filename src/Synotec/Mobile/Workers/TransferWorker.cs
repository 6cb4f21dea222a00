/*
 * Carries out one queued transfer, chosen by its TransferType. Content, task and data source
 * searches send the ETags of local records, then delete, replace and store what the answer lists.
 * Entries, task updates, device events and files go up, and any other type downloads one file.
 * Every request carries the access key read at the start of the run. Any exception leaves the
 * method before the transfer is marked Transferred. The finish, cancel and warning helpers log
 * each event and tell the user only when IsSilent is false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using ServiceStack;
using Synotec.Common;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Mobile.Models;
using Synotec.Mobile.Utils;

namespace Synotec.Mobile.Workers
{
    /// <summary>
    /// Runs one queued transfer against the service and stores what it answers.
    /// </summary>
    public static partial class TransferWorker
    {
        private static void DownloadOrUpload(Transfer transfer)
        {
            // Set on the object only, and saved by the Update at the end, so a run that throws
            // does not save it here.
            transfer.TransferStart = DateTime.Now;
            var key = AppSettings.AuthenticationGUID;
            switch (transfer.TransferType)
            {
                case TransferType.UserContentSearch:
                    var content = ServiceClient.Send<UserContentTxResponse>(transfer.ReqType, transfer.Url, new UserContentTx
                    {
                        AccessKey = key,
                        ScreenTags = Screen.GetAll<Screen>().Select(s => new EntityTag { Id = s.Id, ETag = s.ETag }).ToList()
                    });
                    // Removes screens the service no longer lists, and also those it sends anew so
                    // they can be stored again. For example, with local screens A, B and C,
                    // ScreenIds {A, B} and NewScreens {B}, C and B are deleted, A is kept, and B
                    // is then stored from the answer.
                    foreach (var screen in Screen.GetAll<Screen>().Where(s => !content.ScreenIds.Contains(s.Id) || content.NewScreens.Any(n => n.Id == s.Id)))
                        screen.Delete();
                    foreach (var screen in content.NewScreens ?? new List<ScreenData>())
                        Screen.FromDownload(screen, transfer.Priority);
                    // The provider's record, then its look (with its icon and letterhead files).
                    if (content.ProviderUpdate != null)
                        Provider.FromDownload(content.ProviderUpdate);
                    // The provider id comes from the access key, and the look is applied after
                    // ProviderUpdate, so the record read here already holds that update.
                    var provider = DbHelper.GetUsersConnection().Get<Provider>(ServiceAccess.ExtractAccessKey(key).ProviderId);
                    if (content.AppConfig != null && provider != null)
                        provider.FromDownload(content.AppConfig, transfer);
                    // What the answer says of the signed-in user: its start screen, meta data and groups.
                    var user = AppConfig.User;
                    if (user != null)
                    {
                        // The start screen is always taken from the answer, even when it is null,
                        // while meta data and groups keep their old values when the answer has
                        // none.
                        user.StartScreenKey = content.StartScreenKey;
                        user.MetaDataJsv = content.MetaDataJsv ?? user.MetaDataJsv;
                        user.UserGroupsJsv = content.UserGroupsJsv ?? user.UserGroupsJsv;
                        user.LastContentCheck = DateTime.Now;
                        user.Upsert();
                    }
                    break;

                case TransferType.UserTaskSearch:
                    var tasks = ServiceClient.Send<TaskSearchResponse>(transfer.ReqType, transfer.Url, new TaskSearch
                    {
                        AccessKey = key,
                        TaskTags = Task.GetTasks(false).Select(t => new EntityTag { Id = t.Id, ETag = t.ETag }).ToList()
                    });
                    // Only tasks missing from TaskIds are deleted; resent tasks are handed
                    // straight to Task.FromDownload.
                    foreach (var task in Task.GetTasks(false).Where(t => !tasks.TaskIds.Contains(t.Id)))
                        task.Delete();
                    foreach (var task in tasks.NewTasks ?? new List<TaskData>())
                        if (!Task.FromDownload(task, transfer.Priority))
                            throw new InvalidOperationException("Task " + task.Id + " could not be stored");
                    break;

                case TransferType.DataSources:
                    // The comparison is with bool's "True" and is case-sensitive. "True" sends no
                    // ETags, so the service treats every source as new; "False", "true" or null
                    // send the ETags of all local sources.
                    var replaceAll = transfer.Details == true.ToString();
                    var dss = ServiceClient.Send<DataSourceTxResponse>(transfer.ReqType, transfer.Url, new DataSourceTx
                    {
                        AccessKey = key,
                        Ids = transfer.TypeId == Guid.Empty ? null : new List<Guid> { transfer.TypeId },
                        DataSourceTags = replaceAll ? null : DataSource.GetAll().Select(d => new EntityTag { Id = d.Id, ETag = d.ETag }).ToList()
                    });
                    foreach (var id in dss.Deleteds ?? new List<Guid>())
                        DataSource.Get(id)?.Delete();
                    foreach (var ds in dss.Updateds ?? new List<DataSourceData>())
                    {
                        DataSource.FromDownload(ds, dss.LastUpdated, transfer.Priority);
                        // The rows travel with the source; they are stored in its column shards.
                        var local = DataSource.Get(ds.Id);
                        if (local != null && ds.ItemsJsv != null)
                        {
                            // Each row is a list of cell strings. The row cache is cleared before
                            // the message goes out, so listeners read the new rows; with no
                            // MessengerHub, nobody is told.
                            local.ShardRowsToDisk(ds.ItemsJsv.FromJsv<List<List<string>>>().Select(r => new RowData { Data = r }).ToList(), local.AllColumnIndexes);
                            DataSource.ClearRowCache();
                            AppConfig.MessengerHub?.Publish(new Synotec.Mobile.Presenters.DSUpdateEndMessage { Sender = transfer, Source = local });
                        }
                    }
                    break;

                case TransferType.FormEntry:
                    // The entry must still be stored, or the transfer fails without sending.
                    var entry = FormEntry.Get(transfer.TypeId) ?? throw new InvalidOperationException("Form entry " + transfer.TypeId + " is no longer on this device");
                    ServiceClient.Send<FormEntryTxResponse>(transfer.ReqType, transfer.Url, new FormEntryTx { AccessKey = key, Data = entry.ToDTO() });
                    break;

                case TransferType.TaskUpdate:
                    var updated = Task.Get(transfer.TypeId) ?? throw new InvalidOperationException("Task " + transfer.TypeId + " is no longer on this device");
                    ServiceClient.Send<TaskUpdateResponse>(transfer.ReqType, transfer.Url, new TaskUpdate { AccessKey = key, Task = updated.ToDTO() });
                    break;

                case TransferType.DeviceEvents:
                    // Details holds the event list as JSV.
                    ServiceClient.Send<DeviceEventTxResponse>(transfer.ReqType, transfer.Url, new DeviceEventTx { AccessKey = key, Data = transfer.Details.FromJsv<List<DeviceEventData>>() });
                    break;

                case TransferType.FormEntryFileUp:
                // A TaskFile sent with any other verb falls through to the download case.
                case TransferType.TaskFile when transfer.ReqType == ServiceClient.ReqType.Post:
                    // Each file (an entry's, or a task's when posted) is announced, cut into the parts the service asks for, and sent.
                    foreach (var fileName in transfer.Details.FromJsv<List<string>>())
                    {
                        var path = Path.Combine(transfer.FilePath, fileName);
                        try
                        {
                            // First asks the service for an upload slot. The URL carries the
                            // access key, the item id, the escaped file name, the file's byte size
                            // and the transfer type. A name such as "a b.jpg" goes as "a%20b.jpg".
                            var slot = ServiceClient.Send<UploadTxResponse>(transfer.ReqType, transfer.Url + ServiceClient.GetServiceClientParams()
                                + $"&Id={transfer.TypeId}&Filename={Uri.EscapeDataString(fileName)}&Bytes={new FileInfo(path).Length}&Type={transfer.TransferType}", null);
                            FileUploader.AddToUploads(path, slot);
                            // Files are sent one by one, each before the next slot is asked for.
                            FileUploader.UploadAll();
                        }
                        catch (WebException e) when (e.Status == WebExceptionStatus.ProtocolError && e.Response.GetResponse(transfer.Url) is ErrorResponse error
                                                     && error.ErrorCode == ServiceErrorResponseCode.AuthenticationFailed)
                        {
                            throw new TransferFileUploadRequestException(error.ErrorCode, error.ErrorMessage);
                        }
                    }
                    break;

                default:
                    // A file of a screen, doc, task or entry: Details names it, FilePath is where it goes.
                    new FileDownloader(transfer.FilePath, transfer.Url + ServiceClient.GetServiceClientParams()
                        + $"&Id={transfer.TypeId}&Type={transfer.TransferType}&Filename={Uri.EscapeDataString(Path.GetFileName(transfer.Details))}");
                    break;
            }
            // Reached only when no case threw, so LastError is cleared only on success.
            transfer.TransferStatus = TransferStatus.Transferred;
            transfer.TransferEnd = DateTime.Now;
            transfer.LastError = null;
            transfer.Update();
        }

        /// <summary>
        /// The queue is empty: the caller of Start is told.
        /// </summary>
        private static void OnFinish()
        {
            LogProvider.WriteLine($"Transfers finished: {counter} run, {errorCounter} failed");
            var callback = finishedCallback;
            // Cleared before the call, so each callback runs at most once, and one set during the
            // call is not erased.
            finishedCallback = null;
            callback?.Invoke();
        }

        /// <summary>
        /// The connection failed: a form entry's upload is queued again (the transfer itself is deleted).
        /// </summary>
        private static void OnLoadTransferCancelled(Transfer transfer)
        {
            LogProvider.WriteLine($"Transfer {transfer.TransferType} {transfer.TypeId} cancelled: no connection");
            // Only a form entry that is still stored is queued again; any other transfer is just
            // logged.
            var entry = transfer.TransferType == TransferType.FormEntry ? FormEntry.Get(transfer.TypeId) : null;
            if (entry != null)
                TransferScheduler.EntryUpload(entry);
        }

        private static void WarnNetConnection(string message)
        {
            LogProvider.WriteLine(message);
            // Always logged, but shown only when not silent.
            if (!IsSilent)
                MessageProvider.Error(message);
        }

        /// <summary>
        /// After a failed sync, tells the user how many of the main transfers are still waiting.
        /// </summary>
        private static void ShowDetailedTransferStatsAfterSync()
        {
            // Every status other than Transferred counts as waiting, failed ones included. Two
            // pending entries and one failed task give "3 transfers still to run".
            var waiting = DETAILED_TRANSFER_TYPES.Sum(tt => Transfer.Get(tt).Count(t => t.TransferStatus != TransferStatus.Transferred));
            var message = $"{waiting} transfers still to run";
            LogProvider.WriteLine(message);
            if (!IsSilent)
                MessageProvider.ToastLeftTopSync(message);
        }
    }

    public static class DataSourceTransferExtensions
    {
        /// <summary>
        /// The name under which the data source with that id is held; empty when it is not.
        /// </summary>
        public static string GetKeyName(this Dictionary<string, IDataSource> dataSources, Guid id)
        {
            // With no match, FirstOrDefault yields a pair whose Key is null, which becomes the
            // empty string. With several matches, the first in the dictionary's order wins.
            return dataSources.FirstOrDefault(kv => kv.Value.Id == id).Key ?? string.Empty;
        }

        /// <summary>
        /// The source's rows may have changed while its download ran: the shared row cache is
        /// dropped so screens read them again.
        /// </summary>
        public static void UnlockForAccess(this DataSource ds)
        {
            // Clears the cache shared by all data sources, not only this source's rows.
            DataSource.ClearRowCache();
        }
    }
}
