/*
 * Starts the shared upload worker on a thread-pool thread so OnRun returns at once, handing it the
 * cancellation token.
 */
using Synotec.Common;
using Synotec.Mobile.Abstraction;
using System.Threading;

namespace Synotec.Win.Abstraction
{
    public class UploadService : UploadServiceBase
    {
        protected override void OnRun()
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                ThreadPoolRunWorker(CancellationTokenSource.Token);
            });
        }
    }
}
