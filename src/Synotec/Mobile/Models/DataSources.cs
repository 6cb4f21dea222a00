using System.Collections.Generic;
using Synotec.Mobile.Workers;

namespace Synotec.Mobile.Models
{
    /// <summary>
    /// The data sources held in memory, and the queue their rows are downloaded through.
    /// </summary>
    public class DataSources
    {
        public static DataSources Instance { get; } = new DataSources();

        private readonly List<DataSource> _all = new List<DataSource>();

        public void AddToAll(DataSource ds)
        {
            lock (_all)
                _all.Add(ds);
        }

        public void ReplaceOrAddToAll(DataSource ds)
        {
            lock (_all)
            {
                _all.RemoveAll(d => d.Id == ds.Id);
                _all.Add(ds);
            }
        }

        public void RemoveFromAll(DataSource ds)
        {
            lock (_all)
                _all.RemoveAll(d => d.Id == ds.Id);
        }

        /// <summary>
        /// Queues the download of all the source's rows.
        /// </summary>
        public void QueueRowsDownload(DataSource ds, int priority)
        {
            TransferScheduler.HostedDataSources(priority, ds.Id, true);
        }
    }
}
