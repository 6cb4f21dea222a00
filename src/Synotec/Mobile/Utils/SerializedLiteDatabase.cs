using System;
using Mono.Data.Sqlite;
using Synotec.Mobile.Utils;
using Android.App;
using Android.Content;
using Android.OS;
using System.IO.IsolatedStorage;
using Synotec.Mobile.Helpers;
using System.Diagnostics;
using Synotec.Mobile.ViewModels;
using System.Threading;
using SQLite;
using LiteDB;

namespace Synotec.Mobile.Utils
{
    public class SerializedLiteDatabase : LiteDatabase, IDisposable
    {
        /// <summary>
        /// The mutex name includes Settings.CurrentVersion, so it is shared only with instances
        /// created under the same version.
        /// </summary>
        private Mutex PoolMutex = new Mutex(true, "DBPOOL" + Settings.CurrentVersion);
        private int Timeout = 30000;

        /// <summary>
        /// Blocks for up to Timeout (30000 ms, that is 30 s) and throws if the mutex is not
        /// acquired in that time.
        /// </summary>
        public void WaitUntilSafe()
        {
            try
            {
                if (!PoolMutex.WaitOne(Timeout))
                    throw new Exception("Timed out!");
            }
            catch (AbandonedMutexException)
            {
                PoolMutex = new Mutex(true, "DBPOOL");
                Debug.WriteLine("Abandoned Mutex");
            }
        }

        public void Dispose()
        {
            PoolMutex.ReleaseMutex();
        }

        /// <summary>
        /// Closes the LiteDatabase first, then releases the mutex through this class's Dispose.
        /// </summary>
        public void Destroy()
        {
            base.Dispose();
            Dispose();
        }
    }
}
