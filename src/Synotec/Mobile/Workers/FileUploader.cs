using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Mobile.Providers;
using Synotec.Mobile.Utility;
using Synotec.Utility.StaticUtil;
using Microsoft.VisualBasic.FileIO;

namespace Synotec.Mobile.Workers
{
    /// <summary>
    /// Process-wide upload state. Upload files live under the "upload" folder in the app root.
    /// </summary>
    public static class FileUploader
    {
        private static readonly string UploadingPath;
        private static string _uploadUrl;

        /// <summary>
        /// Key is the upload file path. Value is the date that an update was made.
        /// </summary>
        private static readonly Dictionary<string, DateTime> DownloadingFiles;
        private static bool _uploaderRunning;

        static FileUploader()
        {
            // Runs once, before first use of the class, so AppConfig.FileSystem must already be
            // set by then.
            UploadingPath = Path.Combine(AppConfig.FileSystem.AppRoot, "upload");
            DownloadingFiles = new Dictionary<string, DateTime>();
        }

        public static bool IsRunning
        {
            get { return _uploaderRunning; }
            // Only this class can change the running flag; callers can read it only.
            private set { _uploaderRunning = value; }
        }

        public static void Initialise()
        {
            
        }

        public static void SetUploadUrl()
        {
        }

        public static bool HasUploads()
        {
            // True as soon as the pending list has one entry.
            return GetPendingUploadFiles().Any();
        }

        public static List<string> GetPendingUploadFiles()
        {
            return null;
        }

        public static void UploadAll()
        {
        }

        public static List<string> GetNextUploadFilePaths()
        {
            return null;
        }

        public static void UploadPart(string partPath)
        {
        }

        public static void ProcessPartResponse(UploadTxResponse r, string partName, string partPath)
        {
        }

        public static int AddToUploads(string sourcePath, UploadTxResponse r)
        {
            return 0;
        }
    }
}
