using System;
using System.Collections.Generic;
using System.Linq;
using Synotec.Common;
using Synotec.Common.ServiceModel;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Mobile.Models;

namespace Synotec.Mobile.Workers
{
    public static class TransferScheduler
    {
        /// <summary>
        /// Schedules full scale update requests for all data sources.
        /// </summary>
        public static void AllDataSourceUpdates()
        {
            //User app only
            HostedDataSources(priority: 1);
        }

        /// <summary>
        /// Schedules a data source request only if the given data source is not already in the DB.
        /// </summary>
        /// <param name="dsid">Data source id</param>
        /// <param name="priority">Priority of the request</param>
        public static void DataSourceIfNotExists(Guid dsid, int priority)
        {
            // Only a missing record triggers a download; a record already stored is left as it is,
            // however old.
            if (DataSource.Get(dsid) == null)
                Transfer.EnqueueIfNew(Transfer.CreateDataSourceRequest(id: dsid, priority: priority));
        }

        /// <summary>
        /// Schedules a request for a list data sources that can be downloaded from Admin
        /// </summary>
        /// <param name="id">DataSource id to be updated. Null if all data sources is required</param>
        public static void HostedDataSources(int priority, Guid? id = null, bool replaceAllRows = false)
        {
            Transfer.EnqueueIfNew(Transfer.CreateDataSourceRequest(priority: priority, id: id, replaceAllRows: replaceAllRows));
        }

        /// <summary>
        /// Schedules a request for a list of form entries the whole organization uploaded
        /// </summary>
        public static void UserContentSearch(int priority)
        {
            Transfer.EnqueueIfNew(Transfer.CreateUserContentSearch(priority: priority));
        }

        /// <summary>
        /// Schedules a request for a list of Tasks the user has uploaded
        /// </summary>
        public static void UserTaskSearch(int priority)
        {
            Transfer.EnqueueIfNew(Transfer.CreateUserTaskSearch(priority: priority));
        }

        /// <summary>
        /// Schedules a form entry upload
        /// </summary>
        public static void EntryUpload(FormEntry entry)
        {
            // create transfer object
            var transfer = Transfer.CreateFormEntryTransaction(entryId: entry.Id, priority: AppSettings.UploadPriority);
            // Resetting Attempts gives a rescheduled entry its full retry budget, because
            // HandleDownloadOrUploadException marks a transfer Error once Attempts reaches
            // MaxTransferRetryCount.
            transfer.Attempts = 0; // reset attemp count
            // Enqueue, not EnqueueIfNew, so every call adds another upload for the entry.
            Transfer.Enqueue(transfer);

            //  Files
            var files = FormEntry.GetFileList(entry.Id);
            // The files go in a separate transfer queued after the entry, at the same upload
            // priority.
            if (files.Any())
                TransferScheduler.EntryFileUpload(fileNames: files, entryId: entry.Id, providerId: entry.ProviderId, dataDirectory: FormEntry.GetDataDirectory(entry.Id), priority: AppSettings.UploadPriority);

            // A run that is not silent takes the upload itself; with none going, one is started.
            if ((TransferWorker.IsSilent || !TransferWorker.IsRunning) && !TransferWorker.IsDisabled)
                TransferWorker.StartSilent();
        }

        /// <summary>
        /// Schedules a form entry file upload
        /// </summary>
        public static void EntryFileUpload(List<string> fileNames, Guid entryId, int providerId, string dataDirectory, int priority)
        {
            Transfer.Enqueue(Transfer.CreateFormEntryFileUpload(fileNames: fileNames, entryId: entryId, providerId: providerId, priority: priority, dataDirectory: dataDirectory, status: TransferStatus.Pending));
        }

        /// <summary>
        /// Schedules a task file upload: sent as an entry's files are, under the task's id and type
        /// </summary>
        public static void TaskFileUpload(List<string> fileNames, Guid taskId, int providerId, string dataDirectory, int priority)
        {
            // The entry-file builder is reused, with the task id passed in the entry id slot.
            var transfer = Transfer.CreateFormEntryFileUpload(fileNames: fileNames, entryId: taskId, providerId: providerId, priority: priority, dataDirectory: dataDirectory, status: TransferStatus.Pending);
            // The type is overwritten after creation so the transfer runs as a task file, not an
            // entry file.
            transfer.TransferType = TransferType.TaskFile;
            Transfer.Enqueue(transfer);
        }

        /// <summary>
        /// Schedules a form entry file download
        /// </summary>
        public static void FileDownload(string filePath, Guid relatedId, TransferType type, int priority)
        {
            // Downloads are always placed under AppSettings.DataDirectory.
            Transfer.EnqueueIfNew(Transfer.CreateFileDownload(dataDirectory: AppSettings.DataDirectory, filePath: filePath, relatedId: relatedId, priority: priority, transferType: type, status: TransferStatus.Pending));
        }

        /// <summary>
        /// Schedules a task update
        /// </summary>
        public static void TaskUpdate(Task task)
        {
            Transfer.Enqueue(Transfer.CreateTaskUpdateRequest(task: task));
        }

        /// <summary>
        /// Gets the datasource from db. If it doesn't exist downloads 1 level depth (schema + data) from central server and saves to db. Returns the datasource
        /// </summary>
        /// <param name="datasourceId">id of datasource to be download unless it is in the db</param>
        /// <returns>DataSource object</returns>
        public static DataSource CheckAndDownloadDataSource(Guid datasourceId)
        {
            // A stored source is returned without any network call.
            var ds = DataSource.Get(datasourceId);

            // download if not in the database
            if (ds == null)
            {
                // The event turns the callback-based Post into a blocking call; this thread waits
                // below until the callback sets it or the wait times out.
                var wh = new System.Threading.ManualResetEvent(false);
                Exception exception = null;
                // Only this one id is requested.
                var url = AppConfig.Settings.ApiServiceUrl + ServiceClient.UrlTransferDSDownload + ServiceClient.GetServiceClientParams() + "&Ids=" + datasourceId;
                ServiceClient.Post<DataSourceTxResponse>(url, (r) =>
                {
                    // With a null response or no Updateds, ds stays null, but the event is still
                    // set so the wait ends.
                    if (r != null && r.Updateds != null)
                    {
                        // save into the database
                        foreach (var data in r.Updateds)
                            DataSource.FromDownload(data, r.LastUpdated, Transfer.PRIORITY_REALTIME);
                        // Read back after saving so the stored object is returned; it is still
                        // null if the response did not include this id.
                        ds = DataSource.Get(datasourceId);
                    }
                    wh.Set();
                }, out exception);

                // 60 * 60 * 1000 ms is one hour. If the callback never runs, this call blocks for
                // the full hour and returns null.
                wh.WaitOne(60 * 60 * 1000, false);
            }

            return ds;
        }

        /// <summary>
        /// Gets datasources from db. If data sources doesn't exists  downloads 1 level depth (schema + data)
        /// </summary>
        /// <param name="datasourceIds"></param>
        /// <returns> datasources </returns>
        public static Dictionary<string, IDataSource> CheckAndDownloadDataSources(List<Guid> datasourceIds)
        {
            // Keyed by data source name; Dictionary.Add throws if two sources share a name.
            var dataSourceDictionary = new Dictionary<string, IDataSource>();
            try
            {
                if (datasourceIds != null)
                {
                    foreach (var datasourceId in datasourceIds)
                        if (AppDataSource.IsAppType(datasourceId))
                        {
                            // The program's own sources (drafts, history, open tasks) are built here, not downloaded.
                            var appDs = new DataSource();
                            // App sources are built locally and never queued for download.
                            AppDataSource.InitForId(appDs, datasourceId);
                            dataSourceDictionary.Add(appDs.Name, appDs);
                        }
                        else
                        {
                            var ds = DataSource.Get(datasourceId);
                            if (ds != null)
                                dataSourceDictionary.Add(ds.Name, ds);
                        }

                    // Ids already in the dictionary are removed from the caller's own list, so the
                    // batch request and the loop below cover only the missing ones.
                    datasourceIds.RemoveAll(id => dataSourceDictionary.GetKeyName(id) != string.Empty);
                    // Two ids give "id1,id2".
                    var datasourceIdsString = string.Join(",", datasourceIds);
                    // Priority 1 matches the minPriority given to Start below.
                    Transfer.EnqueueIfNew(new Transfer()
                    {
                        Priority = 1,
                        Url = $"{AppConfig.Settings.ApiServiceUrl}{ServiceClient.UrlTransferDSBatchDownload}{ServiceClient.GetServiceClientParams()}&ids={datasourceIdsString}",
                        ReqType = ServiceClient.ReqType.Post,
                        TransferType = TransferType.DataSources
                    });
                    // If the worker is already running, Start ignores this callback. Otherwise the
                    // callback may run after this method has returned, still adding to the
                    // returned dictionary.
                    TransferWorker.Start(() =>
                    {
                        // An error left by the run stops the follow-up downloads.
                        if (TransferWorker.ErrorMessage != null)
                            throw new QuitTransfersException(false);
                        datasourceIds.ForEach((id) =>
                        {
                            // Each remaining id is fetched one at a time, and each fetch can block
                            // for up to an hour.
                            var ds = CheckAndDownloadDataSource(id);
                            if (ds != null)
                                dataSourceDictionary.Add(ds.Name, ds);
                        });
                    }, 1, true);
                }
            }
            catch (QuitTransfersException)
            {
                throw;
            }

            return dataSourceDictionary;
        }
    }
}
