using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Synotec.Common.ServiceModel.Mobile;

namespace Synotec.Mobile.Workers
{
    /// <summary>
    /// Downloads a file in numbered parts. Each download waits as a FileStat ("&lt;Id&gt;.flat") in
    /// the app root with its parts beside it, so one cut short is finished by DownloadAll.
    /// </summary>
    public class FileDownloader
    {
        public static readonly string DownloadDir;

        static FileDownloader()
        {
            // Fixed once, under the app root, when the class is first used.
            DownloadDir = Path.Combine(AppConfig.FileSystem.AppRoot, "downloads");
        }

        private static string _downloadUrl;

        private static readonly Dictionary<string, DateTime> _downloadedFiles = new Dictionary<string, DateTime>();
        private static bool _isRunning = false;

        /// <summary>
        /// Downloads the file that url names (the download route with its query, without Partno)
        /// to destPath.
        /// </summary>
        public FileDownloader(string destPath, string url)
        {
            var r = ServiceClient.Send<DownloadTxResponse>(ServiceClient.ReqType.Get, url + "&Partno=0", null);
            if (r.Id == Guid.Empty)
                r.Id = Guid.NewGuid();
            AddToDownloads(destPath, r);
            DownloadAllParts(FileStat.Get(r.Id + ".flat", AppConfig.FileSystem));
        }

        public static bool IsRunning
        {
            get { return _isRunning; }
            private set { _isRunning = value; }
        }

        public static void Initialise()
        {
            SetDownloadUrl();
        }

        public static void SetDownloadUrl()
        {
            _downloadUrl = AppConfig.Settings.ApiServiceUrl + ServiceClient.UrlDownload;
        }



        /// <summary>
        /// True while a download waits to be finished.
        /// </summary>
        public static bool HasDownloads()
        {
            return GetPendingDownloadFiles().Count > 0;

        }

        /// <summary>
        /// The stat files of the downloads not finished yet.
        /// </summary>
        public static List<string> GetPendingDownloadFiles()
        {


            return Directory.GetFiles(AppConfig.FileSystem.AppRoot, "*.flat").OrderBy(f => f).ToList();

        }

        public static void DownloadAll()
        {
            IsRunning = true;
            try
            {
                string next;
                while ((next = GetNextDownloadFilePath()) != null)
                    DownloadAllParts(FileStat.Get(Path.GetFileName(next), AppConfig.FileSystem));
            }
            finally
            {
                IsRunning = false;
            }
        }

        /// <summary>
        /// Null when nothing waits.
        /// </summary>
        public static string GetNextDownloadFilePath()
        {


            return GetPendingDownloadFiles().FirstOrDefault();
        }

        public static void DownloadAllParts(FileStat statFile)
        {
            for (var partNo = 1; partNo <= statFile.Parts; partNo++)
                if (!AppConfig.FileSystem.FileExists(statFile.GetPartPath(partNo)))
                    DownloadPart(statFile, partNo);
            statFile.AssembleFileAndMoveToEntryPath(AppConfig.FileSystem);
            statFile.DeleteSelfAndParts(AppConfig.FileSystem);
            lock (_downloadedFiles)
                _downloadedFiles[statFile.DestinationPath] = DateTime.Now;
        }

        public static void DownloadPart(FileStat statFile, int partNo)
        {
            if (_downloadUrl == null)
                SetDownloadUrl();
            var url = _downloadUrl + ServiceClient.GetServiceClientParams()
                + $"&Id={statFile.Id}&Type={statFile.Type}&Filename={Uri.EscapeDataString(statFile.FileName)}&Partno={partNo}";
            using (var s = new MemoryStream(ServiceClient.Send(ServiceClient.ReqType.Get, url, null)))
                appendToFile(s, statFile, partNo);
        }

        private static void appendToFile(Stream s, FileStat f, int partNo)
        {
            // Written to a temporary name first, so a part cut short is never taken as complete.
            var partPath = f.GetPartPath(partNo);
            using (var target = File.Create(partPath + ".tmp"))
                s.CopyTo(target);
            File.Move(partPath + ".tmp", partPath, true);
        }

        public static void AddToDownloads(string destPath, DownloadTxResponse r)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(destPath)));
            new FileStat
            {
                Id = r.Id,
                FileName = r.Filename,
                DestinationPath = destPath,
                Parts = r.Parts,
                Bytes = r.Bytes,
                Type = r.Type,
                PartLog = new Dictionary<int, string>()
            }.WriteToDisk();
        }
    }
}
