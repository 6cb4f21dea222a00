/*
 * Runs the transfer engine. Start works under a lock: it resets the shared static state and queues
 * one thread-pool loop. The loop repeatedly asks the local store for the next transfer at the
 * given minimum priority, sets aside those not yet due, and passes the rest to DownloadOrUpload.
 * Ordinary failures go to HandleDownloadOrUploadException, which sets attempts, status and the
 * next schedule time; QuitTransfersException or any other error ends the run. When nothing is
 * left, set-aside transfers return to pending, the finish steps run, and on the first such finish
 * a lasting database backup loop is queued.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using Synotec.Common;
using Synotec.Common.ServiceModel;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Mobile.Models;

namespace Synotec.Mobile.Workers
{
    public static partial class TransferWorker
    {
        /// <summary>
        /// Makes the IsRunning check and the state reset in Start one step, so two callers cannot
        /// both start a loop.
        /// </summary>
        private static object previousMessageLocker = new object();
        /// <summary>
        /// Callback of the Start call that began the current run; a Start made while a run is
        /// active does not replace it.
        /// </summary>
        private static Action finishedCallback = null;
        /// <summary>
        /// Number of transfers taken in the current run; reset by each new run.
        /// </summary>
        private static int counter = 0;
        /// <summary>
        /// Counts format and web failures in the current run; raised in
        /// HandleDownloadOrUploadException and reset by each new run.
        /// </summary>
        private static int errorCounter = 0;
        /// <summary>
        /// Transfer types whose queued transfers are all cancelled and then deleted when a
        /// connection failure ends a run.
        /// </summary>
        private static readonly List<TransferType> DETAILED_TRANSFER_TYPES;
        /// <summary>
        /// Service credentials cached by GetSafeUrl; they are loaded again only while either one is
        /// null or empty.
        /// </summary>
        private static string username;
        private static string password;
        /// <summary>
        /// Token source of the current loop; cancelled when the queue runs dry, when a run fails,
        /// or by Stop, and replaced on each new run.
        /// </summary>
        private static CancellationTokenSource cancelTransfer = null;
        /// <summary>
        /// Set once the backup loop is queued and never cleared, so at most one backup loop is
        /// queued for the life of the process.
        /// </summary>
        private static bool backupStarted = false;

        /// <summary>
        /// Cleared before each transfer and set by the failure handler, so at the end of a run it
        /// holds the error of the last transfer taken, or null if that one succeeded.
        /// </summary>
        public static string ErrorMessage { get; set; }

        static TransferWorker()
        {
            DETAILED_TRANSFER_TYPES = new List<TransferType>
            {
                TransferType.FormEntry,
                TransferType.UserContentSearch,
                TransferType.UserTaskSearch,
                TransferType.DataSources
            };
        }

        /// <summary>
        /// Becomes true under the lock in Start and false only when the worker loop exits; while
        /// true, further Start calls do nothing and their callbacks are never called.
        /// </summary>
        public static bool IsRunning { get; private set; }

        /// <summary>
        /// Set when a run ends through an exception; cleared only when a new run starts.
        /// </summary>
        public static bool TransfersFailed { get; private set; }

        /// <summary>
        /// Read by the loop when the queue runs dry to decide whether to show messages; EntryUpload
        /// in TransferScheduler starts a silent run when the current run is silent.
        /// </summary>
        public static bool IsSilent { get; set; }
        
        /// <summary>
        /// While true, Start calls the callback at once and starts nothing.
        /// </summary>
        public static bool IsDisabled { get; set; }

        /// <summary>
        /// Starts the transfer engine, silently or with progress
        /// 
        /// The transfer engine in an infinite loop downloads transfers from local cache DB
        /// and processes the response of http request then runs again.
        /// 
        /// Engine stops automatically if there is no eligible transfers
        /// Engine stops if a fundamental exception is thrown
        /// </summary>
        /// <param name="callback">called when transfers are smoothly completed</param>
        /// <param name="isSilent">silent transferring</param>
        public static void CheckForUpdates(Action callback = null, bool isForce = false, bool isSilent = false)
        {
            // A silent run drops the callback; both paths use minimum priority 4.
            if (isSilent)
                StartSilent();
            else
                Start(callback, 4, false);
        }

        /// <summary>
        /// Start Silent Transferring Engine from User app
        /// </summary>
        public static void StartSilent()
        {
            // Same minimum priority 4 as a non-silent CheckForUpdates, but with no callback and no
            // on-screen messages at the end.
            Start(null, 4, true);
        }

        /// <summary>
        /// Start Transferring Engine
        /// 
        /// The transfer engine in an infinite loop downloads transfers from local cache DB
        /// and processes the response of http request then runs again.
        /// 
        /// Engine stops automatically if there is no eligible transfers
        /// Engine stops if a fundamental exception is thrown
        ///
        /// Transfer engine is silent. It doesn't show progress to the user on the screen
        /// </summary>
        /// <param name="callBack">Engine notifies completion with this parameter</param>
        /// <param name="minPriority">Process only transfers which has at least given priority</param>
        /// <param name="isSilent">Boolean value indicating if engine will function silently. If false shows progress in the Splash screen</param>
        public static void Start(Action callBack, int minPriority, bool isSilent = false)
        {
            // The callback still runs, so a caller waiting on it can go on even though no
            // transfers are processed.
            if (!AppSettings.IsAuthenticated || !AppSettings.IsAuthorized || IsDisabled)
            {
                callBack?.Invoke();
                return;
            }
            lock (previousMessageLocker)
            {
                if (!IsRunning)
                {
                    // These fields are shared by every run, so each new run clears the errors,
                    // counts and failure flag left by the previous one.
                    ErrorMessage = null;
                    finishedCallback = callBack;
                    counter = 0;
                    errorCounter = 0;
                    TransfersFailed = false;
                    IsRunning = true;
                    IsSilent = isSilent;
                    // The old source is cancelled first so a loop still holding its token stops.
                    // The new token is then copied to a local, so this loop checks its own token
                    // even after cancelTransfer is replaced.
                    cancelTransfer?.Cancel();
                    cancelTransfer = new CancellationTokenSource();
                    var cancelToken = cancelTransfer.Token;
                    // Start returns at once; the caller learns of completion only through the
                    // callback.
                    ThreadPool.QueueUserWorkItem(state =>
                    {
                        // Transfers left running when the program last stopped are due again; those
                        // whose retry is not yet due wait for a later run.
                        Transfer.ResetInProgressToPending();
                        // Transfers taken from the store but not yet due. When the queue runs dry
                        // they are set back to Pending and saved, so a later run can take them
                        // again.
                        var notDue = new List<Transfer>();
                        while (!cancelToken.IsCancellationRequested)
                        {
                            var transfer = Transfer.GetNextForProcessing(minPriority);
                            // A transfer whose ScheduleTime was pushed forward by an earlier
                            // failure is set aside here until the queue runs dry.
                            if (transfer != null && transfer.ScheduleTime > DateTime.Now)
                            {
                                notDue.Add(transfer);
                                continue;
                            }
                            // A null result means no transfer is left at this priority, which ends
                            // the run.
                            if (transfer == null)
                            {
                                foreach (var t in notDue)
                                {
                                    t.TransferStatus = TransferStatus.Pending;
                                    t.Update();
                                }
                                cancelTransfer?.Cancel();
                                // Non-silent runs show the last error and unlock every data source
                                // that has no active data source request left. They then show the
                                // completion toast.
                                if (!IsSilent)
                                {
                                    if (!string.IsNullOrWhiteSpace(ErrorMessage))
                                        MessageProvider.Error(ErrorMessage);
                                    foreach (var ds in DataSource.GetAll())
                                        if (!TransferRequest.ContainsActiveRequest(ds.Id, TransferType.DataSources))
                                            ds.UnlockForAccess();

                                    MessageProvider.ToastLeftTopSync(AppStrings.Current.SynchronisationCompleted);
                                }
                                // Runs for silent and non-silent runs alike, before the backup
                                // check.
                                OnFinish();

                                // The backup loop runs for the life of the program: one is started, not one per run.
                                if (backupStarted)
                                    break;
                                backupStarted = true;
                                // The backup loop never ends, so it runs on its own pool thread
                                // rather than in the transfer loop.
                                ThreadPool.QueueUserWorkItem((p) =>
                                {
                                    // Each pass flushes the log, copies the database file over the
                                    // backup file, and then sleeps: 600000 ms (10 minutes) after a
                                    // good copy, or 10000 ms (10 seconds) after a failed one,
                                    // which also shows an error.
                                    var t = 1000 * 60 * 2;
                                    while (true)
                                    {
                                        LogProvider.WriteLine("DB backup started");
                                        LogProvider.FlushBulk();
                                        try
                                        {
                                            File.Copy(AppSettings.DatabaseFile, AppSettings.DatabaseBackupFile, true);
                                            t = 1000 * 60 * 10;
                                            LogProvider.WriteLine("DB backup completed");
                                        }
                                        catch (Exception e)
                                        {
                                            LogProvider.WriteLine(ExceptionMessages.GetErrorMessage(e));
                                            t = 1000 * 10;
                                            MessageProvider.Error(string.Format(AppStrings.Current.CannotOpenFile, AppSettings.DatabaseBackupFile));
                                        }
                                        Thread.Sleep(t);
                                    }
                                });
                                // Leaves the loop, which then clears IsRunning.
                                break;
                            }

                            counter++;
                            // Cleared so that an error from an earlier transfer is not reported
                            // once a later one succeeds.
                            ErrorMessage = null;

                            try
                            {
                                try
                                {
                                    DownloadOrUpload(transfer);
                                }
                                catch (WebException e)
                                {
                                    // A host name that cannot be resolved first records a network
                                    // warning. Then two URL checks decide whether the whole run
                                    // quits; if neither matches, the failure is handled as an
                                    // ordinary web error and retried.
                                    if (e.Status == WebExceptionStatus.NameResolutionFailure)
                                    {
                                        // check mobile internet connection
                                        AsyncBlockRecord.AccessForever(
                                            WarnNetConnection,
                                            string.Format(AppStrings.Current.SynchronisationFailedNoConn, ExceptionMessages.GetErrorMessage(e)));

                                        // no service for user.
                                        // must be mobile
                                        if (AppConfig.Settings.ApiServiceUrl.StartsWith($"http://{AppSettings.MobileIP}"))
                                        {
                                            // Thrown inside the inner catch, so it skips the
                                            // handlers below and reaches the outer
                                            // QuitTransfersException handler.
                                            throw new QuitTransfersException(true);
                                        }
                                        else if (AppConfig.Settings.ApiServiceUrl.ToLower().IndexOf($"\\{AppSettings.ServerSubdir}\\") == -1)
                                        {
                                            // For a service URL without the server subdirectory
                                            // segment, terminal sync is turned off, the
                                            // authentication value is overwritten and the stored
                                            // login is cleared, so the user has to sign in again.
                                            AppSettings.IsSyncUsingTerminal = false;
                                            AppSettings.AuthenticationGUID = "f0 00";
                                            AppSettings.ClearLoginCredentials();

                                            throw new QuitTransfersException(true);
                                        }
                                    }

                                    // Other web errors go to retry handling, with attempts counted
                                    // and the transfer rescheduled.
                                    HandleDownloadOrUploadException(e, transfer);
                                }
                                catch (Exception e) when (e is FormatException || e is InvalidOperationException)
                                {
                                    // Format and invalid-operation failures are handled per
                                    // transfer; any other exception type reaches the outer catch
                                    // and ends the whole run.
                                    HandleDownloadOrUploadException(e, transfer);
                                }
                            }
                            catch (QuitTransfersException e)
                            {
                                // All transfers of each detailed type are cancelled first and
                                // deleted only afterwards, so every cancellation sees the full
                                // list before any row is removed.
                                if (e.IsConnectionFailure)
                                {
                                    foreach (var tt in DETAILED_TRANSFER_TYPES)
                                    {
                                        var transfers = Transfer.Get(tt).ToList();
                                        foreach (var t in transfers)
                                        {
                                            OnLoadTransferCancelled(t);
                                        }
                                        foreach (var t in transfers)
                                        {
                                            // since QuitTransfersException is thrown, this transfer must already for sure have been triggered for reuploading
                                            // thus we can delete this transfer. More info - we either abandoned uploading after updating Transfer.Attemp or
                                            // it had been declared for reuploading by calling WarnNetConnection 
                                            // not likely but we can go into infinite loop by not deleting
                                            t.Delete();
                                        }
                                    }
                                    ShowDetailedTransferStatsAfterSync();
                                }
                                // Any quit ends the run as failed and cancels the loop's token,
                                // which stops the while condition.
                                TransfersFailed = true;
                                cancelTransfer?.Cancel();
                            }
                            catch (Exception e)
                            {
                                TransfersFailed = true;
                                cancelTransfer?.Cancel();
                                // The message is hidden only for a silent run that has a callback;
                                // it is shown for every run without a callback or that is not
                                // silent.
                                if (callBack == null || !IsSilent)
                                    MessageProvider.Error(ExceptionMessages.GetErrorMessage(e));
                            }
                        }
                        // Until this line, a new Start still sees the run as active, even after
                        // the break.
                        IsRunning = false;
                    }, null);
                }
            }
        }

        /// <summary>
        /// Builds the request URL. A transfer URL that starts with "http:" is returned unchanged.
        /// Otherwise the result is the given base URL, a slash if it has none, a query carrying the
        /// credentials, and the rest of transfer.Url. For that last part, the first
        /// ApiServiceUrl.Length + 1 characters are dropped, so transfer.Url must start with
        /// ApiServiceUrl and one separator.
        /// </summary>
        private static string GetSafeUrl(Transfer transfer, string url)
        {
            try
            {
                if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
                {
                    // A service user "a.b" becomes "a.b.b": the user name gets a dot and its own
                    // second dot-separated part appended. Any failure while loading is logged, and
                    // the URL is still built from whatever values were set.
                    username = Windows.UIElements.SecretParams.ServiceUser;
                    password = Windows.UIElements.SecretParams.ServicePassword;
                    username += "." + username.Split('.')[1];
                    password = password.Decrypt("<DECRYPTION_KEY>");
                }
            }
            catch (Exception e)
            {
                LogProvider.WriteLine(ExceptionMessages.GetErrorMessage(e));
            }

            if (transfer.Url.StartsWith("http:"))
                return transfer.Url;

            return url + (url.EndsWith("/") ? "" : "/") + $"?T=1&U={username}&P={password}" + transfer.Url.Substring(AppConfig.Settings.ApiServiceUrl.Length + 1);
        }

        /// <summary>
        /// Stops the transfer engine
        /// </summary>
        public static void Stop()
        {
            // Only requests cancellation. The loop stops at its next check, and IsRunning stays
            // true until it exits.
            cancelTransfer?.Cancel();
        }

        private static void HandleDownloadOrUploadException(Exception e, Transfer transfer)
        {
            var errorMessage = ExceptionMessages.GetErrorMessage(e);
            LogProvider.WriteLine(errorMessage);

            // When a protocol error carries an ErrorResponse body, Attempts is set to the maximum
            // and the server's code and message are saved. The later Attempts++ then makes the
            // status Error, so the transfer is not retried. Any failure while reading the body is
            // ignored.
            if (e is WebException && ((WebException)e).Status == WebExceptionStatus.ProtocolError)
            {
                try
                {
                    var resp = ((WebException)e).Response.GetResponse(transfer.Url);
                    if (resp is ErrorResponse)
                    {
                        var resp2 = (ErrorResponse)resp;
                        transfer.Attempts = AppSettings.MaxTransferRetryCount;
                        transfer.ErrorCode = resp2.ErrorCode;
                        transfer.LastError = resp2.ErrorMessage;
                        transfer.Update();
                    }
                }
                catch { }
            }

            if (e is FormatException || e is WebException)
            {
                errorCounter++;
                ErrorMessage = ExceptionMessages.GetErrorMessage(e);
                transfer.Attempts++;
                // With a maximum of 3, failures one and two leave the transfer Pending, and the
                // third sets it to Error.
                transfer.TransferStatus = transfer.Attempts < AppSettings.MaxTransferRetryCount ? TransferStatus.Pending : TransferStatus.Error;
                var minute = 60000L;
                var hour = 60 * minute;
                var day = 24 * hour;
                // waiting time is at least 10 minutes between attemps
                transfer.ScheduleTime = transfer.ScheduleTime + TimeSpan.FromTicks(Math.Max(10 * minute, day / AppSettings.MaxTransferRetryCount).ToTicks() + (new Random()).Next(600000));
                transfer.Update();
            }
            else if (e is InvalidOperationException) // includes TransferFileUploadRequestException
            {
                // Invalid-operation failures are not retried. An upload rejected for failed
                // authentication is saved with that code, and transfers are then deleted by this
                // transfer's TypeId.
                transfer.TransferStatus = TransferStatus.Error;
                if (e is TransferFileUploadRequestException && ((TransferFileUploadRequestException)e).ErrorCode == ServiceErrorResponseCode.AuthenticationFailed)
                {
                    transfer.ErrorCode = ServiceErrorResponseCode.AuthenticationFailed;
                    transfer.Update();
                    Transfer.DeleteByTransferId(transfer.TypeId);
                }
                transfer.LastError = ((InvalidOperationException)e).Message;
                transfer.Update();
            }
        }
    }

    /// <summary>
    /// Ends a transfer loop run. With IsConnectionFailure true, the loop cancels and deletes every
    /// transfer of the detailed types and shows the transfer stats. With false it only marks the
    /// run failed, as when the callback in TransferScheduler.CheckAndDownloadDataSources finds an
    /// ErrorMessage.
    /// </summary>
    public class QuitTransfersException : Exception
    {
        public QuitTransfersException(bool isConnectionFailure)
            : base()
        {
            IsConnectionFailure = isConnectionFailure;
        }

        public bool IsConnectionFailure { get; set; }
    }
}
