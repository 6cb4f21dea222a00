/*
 * Starts the shared download worker on a thread-pool thread so OnRun returns at once, handing it
 * the service's cancellation token and false.
 */
using Synotec.Common;
using Synotec.Mobile;
using Synotec.Mobile.Abstraction;
using System.Threading;

namespace Synotec.Win.Abstraction
{
    public class DownloadService : DownloadServiceBase
    {
        protected override void OnRun()
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                ThreadPoolRunWorker(CancellationTokenSource.Token, false);
            });
        }
    }
}
