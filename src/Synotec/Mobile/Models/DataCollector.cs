using System;
using System.Collections.Generic;
using System.IO;
using Synotec.Context.ReStore;
using Synotec.Mobile.Utils;

namespace Synotec.Mobile.Models
{
    /// <summary>
    /// The current provider's tasks (local LiteDB store), their activities (SQL store) and the
    /// folder their files are kept in.
    /// </summary>
    public class DataCollector : IDisposable
    {
        public const string TASKS_DIRECTORY = "Tasks";

        public static DataCollector Instance => new DataCollector();

        public DirectoryInfo DataDirectory => new DirectoryInfo(XPlatUtils.ReStoreDirectory);

        public LiteTable<Task> Tasks => new LiteTable<Task>(DbHelper.GetConnection());

        public IEnumerable<TaskActivity> TaskActivities => DatabaseManager.Query<TaskActivity>("SELECT * FROM TaskActivity");

        public void Dispose()
        {
        }
    }
}
