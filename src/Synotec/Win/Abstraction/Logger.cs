using System;
using System.Diagnostics;
using Synotec.Common;
using Synotec.Mobile.Abstraction;
using System.Threading.Tasks;

namespace Synotec.Win.Abstraction
{
    public class Logger : LoggerBase
    {
        public Logger()
        {
            LocalStoreFilePath = ""; // Test file will be written to WriteFolderPath because LocalStoreFilePath is relative
            AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
            {
                // Cached entries are flushed only for a terminating exception, because the process
                // ends right after this handler.
                if (e.IsTerminating)
                {
                    WriteCache();
                    WaitForWriteAndClose();
                }
            };
        }

        void WaitForWriteAndClose()
        {
            // Polls every 10 ms until the write task is no longer running.
            while (_writeTask.Status == System.Threading.Tasks.TaskStatus.Running)
                System.Threading.Thread.Sleep(10);

            // Do this after write has stopped to ensure accuracy
            Debug("===End Session [Terminating]===");
        }
    }
}
