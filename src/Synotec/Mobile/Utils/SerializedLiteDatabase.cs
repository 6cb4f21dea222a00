/*
 * A LiteDatabase on a file that also guards access with the same named mutex that
 * DeprecatedSqliteSerializedConnection uses. The constructor tries to take the mutex,
 * WaitUntilSafe waits for it, and Dispose releases it only on the thread recorded as its owner.
 * The class also adds helpers for collections holding a single document, plus typed upsert and
 * index shortcuts that use the collection names from LiteDbExtensions.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Synotec.Mobile.Utils;
using System.IO.IsolatedStorage;
using System.Diagnostics;
using Synotec.Mobile.ViewModels;
using System.Threading;
using SQLite;
using LiteDB;

namespace Synotec.Mobile.Utils
{
    public class SerializedLiteDatabase : LiteDatabase, IDisposable
    {
        private Mutex PoolMutex;
        private bool _ownsMutex;
        private int _ownerThread;
        private int Timeout = 30000;

        public SerializedLiteDatabase(string path) : base(new ConnectionString { Filename = path })
        {
            // The out flag reports whether ownership was actually granted. When another holder has
            // the mutex, _ownsMutex is false and _ownerThread is 0 until WaitUntilSafe succeeds.
            PoolMutex = new Mutex(true, "DBPOOL" + Settings.CurrentVersion, out _ownsMutex);
            _ownerThread = _ownsMutex ? Thread.CurrentThread.ManagedThreadId : 0;
        }

        /// <summary>
        /// The provider this database was last opened for, kept in the single "__installation"
        /// document; 0 when none is recorded yet.
        /// </summary>
        public int ProviderId
        {
            get
            {
                var doc = GetCollection("__installation").FindAll().FirstOrDefault();
                return doc == null || !doc["ProviderId"].IsNumber ? 0 : doc["ProviderId"].AsInt32;
            }
        }

        public LiteDatabase Connection => this;

        public BsonValue Upsert<T>(T record) where T : new()
        {
            this.Collection<T>().Upsert(record);
            // The returned id is read from the record as mapped after the upsert.
            return Mapper.ToDocument(record)["_id"];
        }

        /// <summary>
        /// Sets the given fields on the one document of the collection, creating it when absent.
        /// </summary>
        public void UpsertSingle(string collectionName, object values)
        {
            // For example, UpsertSingle("__installation", new { ProviderId = 7 }) writes a
            // ProviderId of 7, which the ProviderId property then returns.
            var col = GetCollection(collectionName);
            var doc = col.FindAll().FirstOrDefault();
            var isNew = doc == null;
            if (isNew)
                doc = new BsonDocument();
            foreach (var prop in values.GetType().GetProperties())
                doc[prop.Name] = Mapper.Serialize(prop.PropertyType, prop.GetValue(values));
            if (isNew)
                col.Insert(doc);
            else
                col.Update(doc);
        }

        public bool EnsureIndex<T, K>(Expression<Func<T, K>> keySelector, bool unique) where T : new()
        {
            return this.Collection<T>().EnsureIndex(keySelector, unique);
        }

        /// <summary>
        /// An abandoned mutex still passes ownership to the waiter, so that path records ownership
        /// and the owning thread as well.
        /// </summary>
        public void WaitUntilSafe()
        {
            try
            {
                if (!PoolMutex.WaitOne(Timeout))
                    throw new Exception("Timed out!");
                _ownsMutex = true;
                _ownerThread = Thread.CurrentThread.ManagedThreadId;
            }
            catch (AbandonedMutexException)
            {
                _ownsMutex = true;
                _ownerThread = Thread.CurrentThread.ManagedThreadId;
                Debug.WriteLine("Abandoned Mutex");
            }
        }

        /// <summary>
        /// Because the class re-implements IDisposable, using blocks and IDisposable callers run
        /// this method, which releases the mutex but does not close the database; Destroy does
        /// both.
        /// </summary>
        public void Dispose()
        {
            // Only the owning instance, on its owning thread, releases; a second Dispose is a no-op.
            if (_ownsMutex && _ownerThread == Thread.CurrentThread.ManagedThreadId)
                PoolMutex.ReleaseMutex();
            _ownsMutex = false;
        }

        public void Destroy()
        {
            // Closes the database before the mutex is given up.
            base.Dispose();
            Dispose();
        }
    }
}
