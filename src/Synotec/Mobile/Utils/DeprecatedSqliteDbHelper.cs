/*
 * Manages two encrypted SQLite databases on Android: a users database holding one key row per
 * user, and the app database opened with the current user's key from that row. State lives in
 * static fields shared by every caller. InitUsers has to succeed before Initialise can open the
 * app database. GetUsersConnection and GetConnection open their connection on first use and return
 * the cached one after that. ResetConnections closes both connections and keeps the files, while
 * DropUsersDatabase and DropDatabase close one connection and delete its file.
 */
using System;
using System.IO;
using Mono.Data.Sqlite;
using Synotec.Mobile.Models;
using Synotec.Mobile.Utils;
using Android.App;
using Android.Content;
using Android.OS;
using System.IO.IsolatedStorage;
using Synotec.Mobile.Helpers;
using Synotec.Mobile.ViewModels;
using System.Collections.Generic;
using SQLite;

namespace Synotec.Mobile.Utils
{
    public static class DeprecatedSqliteDbHelper
    {
        /// <summary>
        /// Set only by UpgradeInstalledVersion, so it stays 0 when that preference was never
        /// stored.
        /// </summary>
        public static int InstalledVersion { get; private set; }

        public static string UsersDbPath { get; private set; }
        public static string AppDbPath { get; private set; }

        private static string BAK_FILE_NAME;
        private static string DB_FILE_NAME;
        private static string USERS_DB_FILE_NAME;

        private static DeprecatedSqliteSerializedConnection DBCONN;
        private static DeprecatedSqliteSerializedConnection USERSDBCONN;

        public static void UpgradeInstalledVersion()
        {
            var sharedPrefs = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(Application.Context);

            // The stored version is read once and then removed, so a later call finds no key and
            // leaves InstalledVersion unchanged.
            if (sharedPrefs.Contains(PrefKeys.DbVersion))
            {
                InstalledVersion = sharedPrefs.GetInt(PrefKeys.DbVersion, -1);
                sharedPrefs.Edit().Remove(PrefKeys.DbVersion).Apply();
            }
        }

        private static void InitialiseNames()
        {
            if (String.IsNullOrEmpty(DB_FILE_NAME))
            {
                BAK_FILE_NAME = "bak_{0}_{1}.bak".Fmt(1, "DB_FILE_NAME");
                DB_FILE_NAME = "synotec2.db";
                USERS_DB_FILE_NAME = "data_users_{0}_{1}.db".Fmt(DateTime.MinValue.Subtract(new DateTime(2016, 1, 1)).TotalDays.ToString().Replace(".", "_"), "DB_FILE_NAME");
            }
        }

        /// <summary>
        /// Opens the users database at most once. It returns false when a connection already exists
        /// or when the KEYAPKS value is blank; in that second case USERSDBCONN stays null.
        /// </summary>
        public static bool InitUsers()
        {
            if (USERSDBCONN != null)
            {
                return false;
            }

            InitialiseNames();

            string keyapks = null;

            // Credentials start as the test credentials and are replaced by the encrypted copy in
            // shared storage when one exists. If that copy decrypts to null, the test credentials
            // are encrypted, stored and decrypted back, so the stored copy and the copy in use
            // match.
            var usersCreds = TestTaskFileCredentialsProvider.GetTestCredentials();
            {
                var storedUsersCreds = StorageManager.GetInternalSharedData(DeviceStorageIdentifierKeys.UsersCredsIdentifier);

                if (String.IsNullOrEmpty(storedUsersCreds) == false)
                {
                    usersCreds = storedUsersCreds.DecryptObject<TestTaskFileCredentials>();
                }

                if (usersCreds == null)
                {
                    string ssc = (TestTaskFileCredentialsProvider.GetTestCredentials()).EncryptObject();
                    usersCreds = ssc.DecryptObject<TestTaskFileCredentials>();
                    StorageManager.SetInternalSharedData(DeviceStorageIdentifierKeys.UsersCredsIdentifier, ssc);
                }

                keyapks = StorageManager.GetInternalSharedData(DeviceStorageIdentifierKeys.KEYAPKS);
            }

            // This check runs only after the credentials are settled, so stored credentials are
            // written even when the method returns false here.
            if (String.IsNullOrWhiteSpace(keyapks))
                return false;

            var path = Application.Context.GetDatabasePath(USERS_DB_FILE_NAME);
            Storage.PathExistsOrDie(path);
            UsersDbPath = path;

            // The users database is keyed by the credentials' Key64, and the third argument stores
            // DateTime values as ticks.
            var options = new SQLiteConnectionString(path, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create, true, usersCreds.Username.Key64);

            USERSDBCONN = new DeprecatedSqliteSerializedConnection(options);

            // The table is created when missing, so Initialise can call Find on it straight away.
            USERSDBCONN.CreateTable<TDroidUser>();

            return true;
        }

        /// <summary>
        /// Can still return null when InitUsers declines to open the database.
        /// </summary>
        public static DeprecatedSqliteSerializedConnection GetUsersConnection()
        {
            if (USERSDBCONN == null)
                InitUsers();

            return USERSDBCONN;
        }

        /// <summary>
        /// Once the file is deleted, the next GetUsersConnection creates an empty users database.
        /// The path is known only after InitUsers has run.
        /// </summary>
        public static void DropUsersDatabase()
        {
            if (USERSDBCONN != null)
            {
                USERSDBCONN.Dispose();
            }

            USERSDBCONN = null;

            if (UsersDbPath != null && File.Exists(UsersDbPath))
            { File.Delete(UsersDbPath); }
        }

        private static void InvalidateDatabaseIfSchemaIsMissing()
        {
            try
            {
                var conn = GetConnection();

                if (conn == null)
                {
                    return;
                }

            }
            catch (SQLiteException sqliteException)
            {
            }
        }

        /// <summary>
        /// Needs the users database first, because the app database key comes from the TDroidUser
        /// row for the session's user id.
        /// </summary>
        public static bool Initialise()
        {
            if (DBCONN != null)
            {
                return false;
            }

            InitUsers();

            if (USERSDBCONN == null)
            {
                return false;
            }

            string key = Session.Instance.GetUserDBKey();
            string tdroidUserId = Session.Instance.GetUserId();
            string userName = Session.Instance.GetUserData();

            var keyvalue = USERSDBCONN.Find<TDroidUser>(tdroidUserId);

            // When no row exists, the session key is used. If the session has no key either, a
            // fresh GUID is made and also saved under USERKEY64. Either way the row is inserted,
            // so later calls reuse the same key. When a row already exists, its Key64 is used in
            // place of the session key.
            if (keyvalue == null)
            {
                if (key == null)
                {
                    key = Guid.NewGuid().ToString();
                    StorageManager.SetInternalSharedData(DeviceStorageIdentifierKeys.USERKEY64, key);

                    var createdRow = new TDroidUser() { Key64 = key, TDroidUserId = tdroidUserId, Username = userName };

                    USERSDBCONN.Insert(createdRow);

                    keyvalue = createdRow;
                }
                else
                {
                    keyvalue = new TDroidUser() { Key64 = key, TDroidUserId = tdroidUserId, Username = userName };
                    USERSDBCONN.Insert(keyvalue);
                }
            }

            var path = Application.Context.GetDatabasePath(DB_FILE_NAME);
            Storage.PathExistsOrDie(path);
            AppDbPath = path;

            var options2 = new SQLiteConnectionString(path, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create, true, keyvalue.Key64);
            DBCONN = new DeprecatedSqliteSerializedConnection(options2);

            InvalidateDatabaseIfSchemaIsMissing();

            return true;
        }

        /// <summary>
        /// Returns null when Initialise returned false because the users database could not be
        /// opened.
        /// </summary>
        public static DeprecatedSqliteSerializedConnection GetConnection()
        {
            if (DBCONN == null)
                Initialise();

            return DBCONN;
        }

        /// <summary>
        /// Closes both connections but keeps the files and their paths, so the next Get call
        /// reopens them with the same keys.
        /// </summary>
        public static void ResetConnections()
        {
            if (DBCONN != null)
            { DBCONN.Dispose(); }

            if (USERSDBCONN != null)
            { USERSDBCONN.Dispose(); }

            DBCONN = null;
            USERSDBCONN = null;
        }

        /// <summary>
        /// Removes only the app database file; the users database and its key rows stay.
        /// </summary>
        public static void DropDatabase()
        {
            if (DBCONN != null)
            {
                DBCONN.Dispose();
            }

            DBCONN = null;

            if (AppDbPath != null && File.Exists(AppDbPath))
            { File.Delete(AppDbPath); }
        }
    }
}
