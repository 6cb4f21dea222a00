using System;
using System.Runtime.CompilerServices;
using Synotec.Mobile.Services;
using Synotec.Mobile.Models.Messages;
using Synotec.Common;
using Synotec.Mobile.Models;
using Synotec.Mobile.Extensions;

namespace Synotec.Mobile.Abstraction {
    public abstract class LoggerBase {

        public virtual void Debug(string message, [CallerMemberName]string location = "") {
        }

        /// <summary>
        /// Computes a message as this format: {location}|{message}. Usually caught in app startup 
        /// prior to cache load. Only uploads the error if WifiConnected is true, and IsOfflineMaybe is false.
        /// </summary>
        public virtual void Error(string message, AppUser userOverride = null, bool alwaysUploadError = false,[CallerMemberName]string location = "")
        {
            var e = new LogMessage(location + "|" + message);
            // use the user override OR current session if its non-null 
            // IMPORTANT :: if you force a user override you must set LocalOnly to TRUE to avoid cross-user scenario entirely
            // for instance, right now this setting is only used on Login, when you have a user and session
            // pushing an error upload.. but it is the LOGIN users session that gets the offline messages upload
            var usr = userOverride ?? SessionService.CurrentSession?.AppUser;
            SessionService.OfflineMessageUploader.WriteErrorMessage(e, usr);

            if(!alwaysUploadError &&
                (SessionService.WifiConnected == false ||
                SessionService.IsOfflineMaybe == true ||
                usr == null ||
                usr.IsSingleSignOn)) {
                Debug(message, location: location);
            }
            else {
                if(SessionService.OfflineMessageUploader.IsUploading == false) {
                    SessionService.OfflineMessageUploader.Run();
                }
            }
        }

        public virtual void Error(Exception e, AppUser userOverride = null, bool alwaysUploadError = false, [CallerMemberName]string location = "")
        {
            var ex = new LogMessage(e);
            // use the user override OR current session if its non-null 
            // IMPORTANT :: if you force a user override you must set LocalOnly to TRUE to avoid cross-user scenario entirely
            // for instance, right now this setting is only used on Login, when you have a user and session
            // pushing an error upload.. but it is the LOGIN users session that gets the offline messages upload
            var usr = userOverride ?? SessionService.CurrentSession?.AppUser;
            SessionService.OfflineMessageUploader.WriteErrorMessage(ex, usr);

            if(!alwaysUploadError &&
                (SessionService.WifiConnected == false ||
                SessionService.IsOfflineMaybe == true ||
                usr == null ||
                usr.IsSingleSignOn)) {
                OutputToDebug(location, ex);
            }
            else {
                if(SessionService.OfflineMessageUploader.IsUploading == false) {
                    SessionService.OfflineMessageUploader.Run();
                }
            }
        }

        /// <summary>
        /// Used by catch to get a full, unique error location for the error
        /// </summary>
        /// <param name="errorLocation">The eError location.</param>
        /// <param name="e">The e.</param>
        public virtual void Error(string errorLocation, Exception e, AppUser userOverride = null, bool alwaysUploadError = false) {
            var ex = new LogMessage(e);
            // use the user override OR current session if its non-null 
            // IMPORTANT :: if you force a user override you must set LocalOnly to TRUE to avoid cross-user scenario entirely
            // for instance, right now this setting is only used on Login, when you have a user and session
            // pushing an error upload.. but it is the LOGIN users session that gets the offline messages upload
            var usr = userOverride ?? SessionService.CurrentSession?.AppUser;
            SessionService.OfflineMessageUploader.WriteErrorMessage(ex, usr);

            if(!alwaysUploadError &&
                (SessionService.WifiConnected == false ||
                SessionService.IsOfflineMaybe == true ||
                usr == null ||
                usr.IsSingleSignOn)) {
                OutputToDebug(errorLocation, ex);
            }
            else {
                SessionService.OfflineMessageUploader.Run();
            }

        }

        public void OutputToDebug(object errorLocation, Exception e)
        {
#if DEBUG
            var export = e.ToExportableError();
            
                
                Device.DebugMethod(string.Format("--- START(LOCATION) --- [ {0} ] - START(MSGS) --- {1} --- END(MSGS) --- END(LOCATION) ---",
                    errorLocation,
                    export.Message
                    ));

            // making this a switchable function
            if (SessionService.Settings.DevMode)
            {
                Device.DebugMethod(string.Format("--- STACK(LOCATION) --- [ {0} ] - START(STACK) --- {1} --- END(STACK) --- Location: {0} ---",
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
