/*
 * An SQLite connection that also holds a system-wide named mutex; SerializedLiteDatabase uses a
 * mutex with the same name. The constructor asks for initial ownership of the mutex. WaitUntilSafe
 * waits up to 30 seconds and throws on timeout. Dispose closes the connection and then releases
 * the mutex.
 */
using System;
using Mono.Data.Sqlite;
using Synotec.Mobile.Helpers;
using Android.App;
using Android.Content;
using Android.OS;
using System.IO.IsolatedStorage;
using System.Diagnostics;
using Synotec.Mobile.ViewModels;
using System.Threading;
using SQLite;

namespace Synotec.Mobile.Utils
{
    public class DeprecatedSqliteSerializedConnection : SQLiteConnection, IDisposable
    {
        private Mutex PoolMutex = new Mutex(true, "DBPOOL" + Settings.CurrentVersion);
        private int Timeout = 30000;

        public void WaitUntilSafe()
        {
            try
            {
                if (!PoolMutex.WaitOne(Timeout))
                    throw new Exception("Timed out!");
            }
            catch (AbandonedMutexException)
            {
                Debug.WriteLine("Abandoned Mutex");
            }
        }

        public void Dispose()
        {
            base.Dispose();
            PoolMutex.ReleaseMutex();
        }

        public void Destroy()
        {
            Dispose();
        }
    }
}
