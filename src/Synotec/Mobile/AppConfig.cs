/*
 * Holds the mobile app's shared state in static fields: the file system, settings, signed-in user,
 * current provider, its global values and a cached task list. Initialise fills the file system,
 * settings and global values. SetUser then records the user and, for a non-null user, loads that
 * user's provider and reloads the global values. Initialise must run before SetUser, because
 * ReloadProvider calls Load on the GlobalValues object that only Initialise creates. Tasks is read
 * from the local store on first use and kept until it is replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Synotec.Context.ReStore;
using Synotec.Mobile.Abstraction;
using Synotec.Mobile.Models;
using Synotec.Mobile.Utils;

namespace Synotec.Mobile
{
    public static partial class AppConfig
    {
        public static readonly string AppVersion = typeof(AppConfig).Assembly.GetName().Version.ToString();
        public const string AppCode = "dratarensolutions";
        public const string AppName = "Drataren";
        public const string FCMSenderID = "YOUR_FCM_SENDER_ID";

        /// <summary>
        /// These backing fields stay null until they are assigned. Initialise assigns _settings,
        /// _fileSystem and _globalValues, SetUser assigns _user, and ReloadProvider assigns
        /// _provider.
        /// </summary>
        private static AppSettings _settings;
        private static CryptoHelper _crypto;
        private static FileSystemBase _fileSystem;
        private static string _language;
        private static bool _useEncryption;
        private static AppUser _user;
        private static Provider _provider;
        private static GlobalValues _globalValues;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Initialise()
        {
            // The file system is the Synotec.Win.Abstraction implementation, exposed to callers
            // only through the FileSystem property.
            _fileSystem = new Synotec.Win.Abstraction.FileSystem();
            _settings = AppSettings.GetInstance();
            // A new GlobalValues object is created here and only filled later by ReloadProvider,
            // so any code reading it before a user is set sees it unloaded.
            _globalValues = new GlobalValues();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void InitialiseServices() { }

        public static bool IsEmpty { get; } = true;
        public static AppSettings Settings { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return _settings; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private set { _settings = value; } }
        public static CryptoHelper Crypto { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return _crypto; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { _crypto = value; } }
        public static string FullAppVersion { get; } = null;
        /// <summary>
        /// Returns null until Initialise has run.
        /// </summary>
        public static FileSystemBase FileSystem => _fileSystem;
        public static string ProvidersPath { get; } = null;
        public static string ScreensPath { get; } = null;
        public static string TasksPath { get; } = null;
        public static string DataSourcesPath { get; } = null;
        public static string FormEntriesPath { get; } = null;
        public static string DocsPath { get; } = null;
        public static string FilesPath { get; } = null;
        public static string IconsPath { get; } = null;
        public static string TempImageCapturePath { get; } = null;
        public static string TempFileCapturePath { get; } = null;

        /// <summary>
        /// The file a photo answer is kept in: the file its value names, else one named by its
        /// form map and question.
        /// </summary>
        public static string PhotoFileName(string id, string value, string formMapId)
        {
            // A non-empty value keeps only its file name, so "/data/photos/a.jpg" gives "a.jpg"
            // and the directory is dropped. A null or empty value builds the name instead, so
            // formMapId "F1" and id "Q7" give "F1_Q7.jpg".
            return string.IsNullOrEmpty(value) ? $"{formMapId}_{id}.jpg" : System.IO.Path.GetFileName(value);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string GetProdAPIUrl() { return default(string); }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string GetTestAPIUrl() { return default(string); }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string AddAPIToUrl(string providerUrl) { return default(string); }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string StripAPIFromUrl(string providerUrl) { return default(string); }
      
        public static string Language { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return _language; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private set { _language = value; } }
        public static bool UseEncryption { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return _useEncryption; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { _useEncryption = value; } }

        public static AppUser User { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return _user; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private set { _user = value; } }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SetUser(AppUser user)
        {
            // The user is stored even when null. A null user leaves the current provider, Provider
            // and GlobalValues as they were.
            User = user;
            // The signed-in user's provider is the current one, so its data is read from and
            // stored in that provider's database.
            if (user != null)
            {
                // The provider is looked up by the user's ProviderId through the users connection.
                // This value is set first and then overwritten inside ReloadProvider with the
                // result of Provider.Get().
                XPlatUtils.PersistentValues.CurrentProvider = DbHelper.GetUsersConnection().Get<Provider>(user.ProviderId);
                ReloadProvider();
            }
        }

        /// <summary>
        /// The tasks the task screens show, read from the local store.
        /// </summary>
        private static List<Task> _tasks;

        public static List<Task> Tasks
        {
            // The first read loads the list with Task.GetTasks(false), and later reads return that
            // same list. Adding to or removing from the returned list changes the cache itself.
            get { return _tasks ?? (_tasks = Task.GetTasks(false).ToList()); }
            // Assigning null makes the next read load the list again from the store.
            set { _tasks = value; }
        }

        /// <summary>
        /// The task last opened; its users are the ones a task can be reassigned to.
        /// </summary>
        public static Guid CurrentTaskId { get; set; }

        /// <summary>
        /// Where the task is in Tasks; a stored task not listed yet is added.
        /// </summary>
        public static int GetTaskIndex(Guid taskId)
        {
            // Reading Tasks here triggers the initial load if nothing is cached yet.
            var index = Tasks.FindIndex(t => t.Id == taskId);
            if (index < 0)
            {
                // The task is appended at the end, so with three cached tasks an unlisted id is
                // added and index 3 is returned. Later lookups of the same id find it without
                // reading the store again.
                Tasks.Add(Task.Get(taskId));
                index = Tasks.Count - 1;
            }
            return index;
        }

        /// <summary>
        /// Only ReloadProvider assigns this property, so it stays null until SetUser is called with
        /// a user or ReloadProvider is called directly.
        /// </summary>
        public static Provider Provider { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return _provider; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private set { _provider = value; } }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ReloadProvider()
        {
            // The value from Provider.Get() becomes both this class's Provider and the persistent
            // current provider, keeping the two the same.
            Provider = Provider.Get();
            XPlatUtils.PersistentValues.CurrentProvider = Provider;
            // The global values are reloaded after the provider changes so they belong to the new
            // provider. This throws if Initialise has not yet created _globalValues.
            GlobalValues.Load();
        }

        /// <summary>
        /// The setter is private and never called in this class, so the object created in
        /// Initialise is reused and only reloaded.
        /// </summary>
        public static GlobalValues GlobalValues { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return _globalValues; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] private set { _globalValues = value; } }

        public static string CurrentIconColor { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return default(string); } }
        public static string CurrentTitleColor1 { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return default(string); } }
        public static string CurrentTitleColor2 { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return default(string); } }
        public static string CurrentTitleColor3 { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return default(string); } }
        public static string CurrentTitleTextColor { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return default(string); } }
        public static string CurrentBackgroundColor1 { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return default(string); } }
        public static string CurrentBackgroundColor2 { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return default(string); } }

        public static System.Text.Encoding ServerTextFileEncoding { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return default(System.Text.Encoding); } }

        public static bool ShowScrollbarsDefault { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return true; } }
    }
}
