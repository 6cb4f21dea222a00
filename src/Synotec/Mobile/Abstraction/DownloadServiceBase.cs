using System;
using System.IO;
using System.Threading;
using Synotec.Common.ServiceModel;
using Synotec.Mobile.Workers;

namespace Synotec.Mobile.Abstraction {
    public abstract class DownloadServiceBase {

        /// <summary>
        /// Cancelled to stop the worker that OnRun starts.
        /// </summary>
        protected CancellationTokenSource CancellationTokenSource { get; } = new CancellationTokenSource();

        /// <summary>
        /// Finishes the downloads left waiting (cut short earlier) until none is left or the token
        /// is cancelled; with repeat it then looks again every minute.
        /// </summary>
        protected void ThreadPoolRunWorker(CancellationToken token, bool repeat) {
            do {
                try {
                    FileDownloader.Initialise();
                    string next;
                    while (!token.IsCancellationRequested && (next = FileDownloader.GetNextDownloadFilePath()) != null)
                        FileDownloader.DownloadAllParts(FileStat.Get(Path.GetFileName(next), AppConfig.FileSystem));
                }
                catch (Exception e) {
                    LogProvider.WriteLine("Download stopped: " + ExceptionMessages.GetErrorMessage(e));
                }
            } while (repeat && !token.WaitHandle.WaitOne(TimeSpan.FromMinutes(1)));
        }

        /// <summary>
        /// Public entry point; subclasses implement the download in OnRun.
        /// </summary>
        public void Run() {
            OnRun();
        }

        protected abstract void OnRun();

    }
}
