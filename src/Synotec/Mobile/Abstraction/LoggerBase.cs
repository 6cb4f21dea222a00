using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Synotec.Common;
using Synotec.Mobile.Models;
using Synotec.Mobile.Utils;

namespace Synotec.Mobile.Abstraction {
    public abstract class LoggerBase {

        /// <summary>
        /// Where the session's lines are written (under the app's root when relative); empty
        /// keeps them in the cache only.
        /// </summary>
        protected string LocalStoreFilePath { get; set; }

        /// <summary>
        /// The write of the cached lines that is running, if any.
        /// </summary>
        protected System.Threading.Tasks.Task _writeTask = System.Threading.Tasks.Task.CompletedTask;

        private readonly List<string> _cache = new List<string>();

        /// <summary>
        /// An information message: written as a debug message.
        /// </summary>
        public virtual void Info(string message, [CallerMemberName]string location = "") {
            Debug(message, location);
        }

        public virtual void Debug(string message, [CallerMemberName]string location = "") {
            lock(_cache) {
                _cache.Add(string.Format("{0:u} {1}|{2}", DateTime.Now, location, message));
            }
            System.Diagnostics.Debug.WriteLine(location + "|" + message);
        }

        /// <summary>
        /// Appends the cached lines to LocalStoreFilePath on a worker task and empties the cache.
        /// </summary>
        protected void WriteCache() {
            string[] lines;
            lock(_cache) {
                lines = _cache.ToArray();
                _cache.Clear();
            }
            var path = LocalStoreFilePath;
            if(string.IsNullOrEmpty(path) || lines.Length == 0)
                return;
            if(!Path.IsPathRooted(path) && AppConfig.FileSystem != null)
                path = Path.Combine(AppConfig.FileSystem.AppRoot, path);
            _writeTask = System.Threading.Tasks.Task.Run(() => File.AppendAllLines(path, lines));
        }

        /// <summary>
        /// Computes a message as this format: {location}|{message}. Usually caught in app startup 
        /// prior to cache load. Only uploads the error if WifiConnected is true, and IsOfflineMaybe is false.
        /// </summary>
        public virtual void Error(string message, AppUser userOverride = null, bool alwaysUploadError = false,[CallerMemberName]string location = "")
        {
            var e = location + "|" + message;
            // use the user override OR current session if its non-null 
            // IMPORTANT :: if you force a user override you must set LocalOnly to TRUE to avoid cross-user scenario entirely
            // for instance, right now this setting is only used on Login, when you have a user and session
            // pushing an error upload.. but it is the LOGIN users session that gets the offline messages upload
            var usr = userOverride ?? AppConfig.User;
            Services.Log(LogLevel.Info, e);

            if(!alwaysUploadError &&
                (AppConfig.DeviceInfo?.HasInternetConn(AppConfig.Context) != true ||
                usr == null)) {
                Debug(message, location: location);
            }
            else {
                AppConfig.UploadService?.Run();
            }
        }

        public virtual void Error(Exception e, AppUser userOverride = null, bool alwaysUploadError = false, [CallerMemberName]string location = "")
        {
            var ex = e;
            // use the user override OR current session if its non-null 
            // IMPORTANT :: if you force a user override you must set LocalOnly to TRUE to avoid cross-user scenario entirely
            // for instance, right now this setting is only used on Login, when you have a user and session
            // pushing an error upload.. but it is the LOGIN users session that gets the offline messages upload
            var usr = userOverride ?? AppConfig.User;
            CrashLog.Write(ex);

            if(!alwaysUploadError &&
                (AppConfig.DeviceInfo?.HasInternetConn(AppConfig.Context) != true ||
                usr == null)) {
                OutputToDebug(location, ex);
            }
            else {
                AppConfig.UploadService?.Run();
            }
        }

        /// <summary>
        /// Used by catch to get a full, unique error location for the error
        /// </summary>
        /// <param name="errorLocation">The eError location.</param>
        /// <param name="e">The e.</param>
        public virtual void Error(string errorLocation, Exception e, AppUser userOverride = null, bool alwaysUploadError = false) {
            var ex = e;
            // use the user override OR current session if its non-null 
            // IMPORTANT :: if you force a user override you must set LocalOnly to TRUE to avoid cross-user scenario entirely
            // for instance, right now this setting is only used on Login, when you have a user and session
            // pushing an error upload.. but it is the LOGIN users session that gets the offline messages upload
            var usr = userOverride ?? AppConfig.User;
            CrashLog.Write(ex);

            if(!alwaysUploadError &&
                (AppConfig.DeviceInfo?.HasInternetConn(AppConfig.Context) != true ||
                usr == null)) {
                OutputToDebug(errorLocation, ex);
            }
            else {
                AppConfig.UploadService?.Run();
            }

        }

        public void OutputToDebug(object errorLocation, Exception e)
        {
#if DEBUG
            var export = e;
            
                
                System.Diagnostics.Debug.WriteLine(string.Format("--- START(LOCATION) --- [ {0} ] - START(MSGS) --- {1} --- END(MSGS) --- END(LOCATION) ---",
                    errorLocation,
                    export.Message
                    ));

            // making this a switchable function
            if (System.Diagnostics.Debugger.IsAttached)
            {
                System.Diagnostics.Debug.WriteLine(string.Format("--- STACK(LOCATION) --- [ {0} ] - START(STACK) --- {1} --- END(STACK) --- Location: {0} ---",
                    errorLocation,
                    export.StackTrace
                ));

            }
#endif
        }

        public string GetLogMessage(object errorLocation, Exception e)
        {
            string tmp = string.Format("~{0}|{1}", errorLocation, e.Message);
            return tmp;

        }
    }
}
