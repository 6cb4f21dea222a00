using System;
using System.Threading;
using Synotec.Mobile.Workers;

namespace Synotec.Mobile.Abstraction {
    public abstract class UploadServiceBase {

        /// <summary>
        /// Cancelled to stop the worker that OnRun starts.
        /// </summary>
        protected CancellationTokenSource CancellationTokenSource { get; } = new CancellationTokenSource();

        /// <summary>
        /// Sends the file parts waiting in the uploads until none is left or the token is
        /// cancelled. A failed part stays for the next run.
        /// </summary>
        protected void ThreadPoolRunWorker(CancellationToken token) {
            try {
                FileUploader.Initialise();
                while (!token.IsCancellationRequested && FileUploader.HasUploads())
                    foreach (var part in FileUploader.GetNextUploadFilePaths())
                        if (!token.IsCancellationRequested)
                            FileUploader.UploadPart(part);
            }
            catch (Exception e) {
                LogProvider.WriteLine("Upload stopped: " + ExceptionMessages.GetErrorMessage(e));
            }
        }

        /// <summary>
        /// Public entry point; subclasses implement the upload in OnRun.
        /// </summary>
        public void Run() {
            OnRun();
        }

        protected abstract void OnRun();

    }
}
