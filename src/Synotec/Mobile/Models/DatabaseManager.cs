/*
 * Keeps one sqlite-net connection, opened on first use and guarded by a lock. Each time the
 * connection is asked for, it is reopened if the database path under the data folder has changed,
 * and the Transfer, TaskActivity and DSFile tables are created when it opens. Query, Create,
 * Update and Delete all go through Connection, so any of them may open or reopen the database
 * first. Close drops the connection so the next call opens it afresh.
 */
using System.Collections.Generic;
using System.IO;
using Synotec.Context;
using SQLite;

namespace Synotec.Mobile.Models
{
    /// <summary>
    /// The local SQL store (sqlite-net), shared by the providers, holding the transfer queue, task
    /// activities and data source files.
    /// </summary>
    public static class DatabaseManager
    {
        private const string _dbFile = "drataren.sqlite";
        private static readonly object _lock = new object();
        private static SQLiteConnection _conn;

        public static SQLiteConnection Connection
        {
            get
            {
                lock (_lock)
                {
                    var path = Path.Combine(AppInfo.DataFolder, "Sqlite", _dbFile);
                    // A connection to another path, opened before the data folder changed, is
                    // closed so the new path gets its own connection.
                    if (_conn != null && _conn.DatabasePath != path)
                        Close();
                    if (_conn == null)
                    {
                        // sqlite-net needs the folder to exist before it can create the database
                        // file.
                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                        _conn = new SQLiteConnection(path);
                        _conn.CreateTable<Transfer>();
                        _conn.CreateTable<TaskActivity>();
                        _conn.CreateTable<DSFile>();
                    }
                    return _conn;
                }
            }
        }

        public static List<T> Query<T>(string sql, params object[] args) where T : new()
        {
            return Connection.Query<T>(sql, args);
        }

        public static int Create<T>(T item)
        {
            return Connection.Insert(item);
        }

        public static int Update<T>(T item)
        {
            return Connection.Update(item);
        }

        public static int Delete<T>(T item)
        {
            return Connection.Delete(item);
        }

        public static void Close()
        {
            lock (_lock)
            {
                _conn?.Close();
                _conn = null;
            }
        }
    }
}
