using System;
using System.IO;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Context;
using Synotec.Context.ReStore;
using Synotec.Mobile;
using Synotec.Mobile.Models;
using Synotec.Mobile.Utils;
using Xunit;

// The store and server collections share the program's static state (the signed-in user, the
// data folder), so collections run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests.Data
{
    /// <summary>
    /// Points the program's local store at a fresh temp folder; the tests that share the
    /// store's static state run one at a time in the "Store" collection.
    /// </summary>
    public abstract class StoreTest : IDisposable
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "store-" + Guid.NewGuid().ToString("N"));

        protected StoreTest()
        {
            Directory.CreateDirectory(Folder);
            AppInfo.DataFolder = Folder;
            XPlatUtils.InUserMode = false;
            AppConfig.Initialise();
            // As the program starts: nobody signed in.
            AppConfig.SetUser(null);
            Provider.FromDownload(new ProviderData { Id = 7, Name = "Test" });
            AppConfig.ReloadProvider();
        }

        /// <summary>
        /// Closes every open store so the next read opens the files again.
        /// </summary>
        protected static void Reopen()
        {
            DatabaseManager.Close();
            DbHelper.ResetConnections();
        }

        public virtual void Dispose()
        {
            // A transfer run the test started (queueing starts one when signed in) ends before
            // its store goes.
            System.Threading.SpinWait.SpinUntil(() => !Synotec.Mobile.Workers.TransferWorker.IsRunning, TimeSpan.FromSeconds(30));
            Reopen();
            // The next test starts as the program does, with no provider chosen yet.
            XPlatUtils.PersistentValues.CurrentProvider = null;
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("Store", DisableParallelization = true)]
    public class StoreCollection
    {
    }
}
