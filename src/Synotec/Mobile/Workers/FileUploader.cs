/*
 * Sends upload parts to the service one upload at a time. AddToUploads cuts a source file into
 * numbered part files in an "upload" folder under the app root, sized as the service's
 * UploadTxResponse asks. UploadAll then takes all parts that share the first pending upload name,
 * posts each one, and deletes it once the reply names the same upload. Each accepted part is
 * deleted and a rejected one throws, so UploadAll either empties the folder or stops at the first
 * failure. SetUploadUrl builds the upload URL, and UploadPart builds it on first use if Initialise
 * has not run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Synotec.Common.ServiceModel.Mobile;
using Microsoft.VisualBasic.FileIO;

namespace Synotec.Mobile.Workers
{
    public static class FileUploader
    {
        /// <summary>
        /// Folder under the app root for part files waiting to be sent; AddToUploads writes here
        /// and ProcessPartResponse deletes from here.
        /// </summary>
        private static readonly string UploadingPath;
        private static string _uploadUrl;

        /// <summary>
        /// Key is the upload file path. Value is the date that an update was made.
        /// </summary>
        private static readonly Dictionary<string, DateTime> DownloadingFiles;
        private static bool _uploaderRunning;

        static FileUploader()
        {
            UploadingPath = Path.Combine(AppConfig.FileSystem.AppRoot, "upload");
            DownloadingFiles = new Dictionary<string, DateTime>();
        }

        /// <summary>
        /// True only while UploadAll runs; its finally block clears it even when a part fails.
        /// </summary>
        public static bool IsRunning
        {
            get { return _uploaderRunning; }
            private set { _uploaderRunning = value; }
        }

        public static void Initialise()
        {
            Directory.CreateDirectory(UploadingPath);
            SetUploadUrl();
        }

        public static void SetUploadUrl()
        {
            _uploadUrl = AppConfig.Settings.ApiServiceUrl + ServiceClient.UrlUpload;
        }

        public static bool HasUploads()
        {
            return GetPendingUploadFiles().Any();
        }

        /// <summary>
        /// The part files ("UploadName.prt.NNNN") still to send, in order.
        /// </summary>
        public static List<string> GetPendingUploadFiles()
        {
            if (!Directory.Exists(UploadingPath))
                return new List<string>();
            // The four-digit part numbers keep one upload's parts in numeric order after sorting
            // by path, e.g. .prt.0002 before .prt.0010.
            return Directory.GetFiles(UploadingPath, "*.prt.*").OrderBy(f => f).ToList();
        }

        public static void UploadAll()
        {
            IsRunning = true;
            try
            {
                List<string> parts;
                // Each pass sends the parts of one upload. The loop moves on only because
                // ProcessPartResponse deletes every part it accepts, and an exception from any
                // part ends the loop.
                while ((parts = GetNextUploadFilePaths()).Any())
                    foreach (var part in parts)
                        UploadPart(part);
            }
            finally
            {
                IsRunning = false;
            }
        }

        /// <summary>
        /// The parts of the first upload waiting.
        /// </summary>
        public static List<string> GetNextUploadFilePaths()
        {
            var pending = GetPendingUploadFiles();
            if (!pending.Any())
                return pending;
            // A batch is every pending part of the first upload name, e.g. abc.prt.0001 and
            // abc.prt.0002 but not abd.prt.0001.
            var name = UploadName(pending[0]);
            return pending.Where(p => UploadName(p) == name).ToList();
        }

        private static string UploadName(string partPath)
        {
            var fileName = Path.GetFileName(partPath);
            // Cuts at the last ".prt.", so "my.prt.file.prt.0003" gives "my.prt.file".
            return fileName.Substring(0, fileName.LastIndexOf(".prt.", StringComparison.Ordinal));
        }

        public static void UploadPart(string partPath)
        {
            // Builds the URL on first use when neither Initialise nor SetUploadUrl has run yet.
            if (_uploadUrl == null)
                SetUploadUrl();
            var partName = Path.GetFileName(partPath);
            var body = File.ReadAllBytes(partPath);
            // Posts the raw part bytes with the escaped part name as the last path segment, then
            // reads the reply as UTF-8 JSON.
            var r = ServiceStack.Text.JsonSerializer.DeserializeFromString<UploadTxResponse>(System.Text.Encoding.UTF8.GetString(
                ServiceClient.Send(ServiceClient.ReqType.Post, _uploadUrl + "/" + Uri.EscapeDataString(partName) + ServiceClient.GetServiceClientParams(), body)));
            ProcessPartResponse(r, partName, partPath);
        }

        /// <summary>
        /// The service took the part: it is removed from the uploads.
        /// </summary>
        public static void ProcessPartResponse(UploadTxResponse r, string partName, string partPath)
        {
            // The part is accepted only when the reply's upload name plus ".prt." starts the part
            // name, e.g. UploadName "abc" with part "abc.prt.0001"; otherwise it stays on disk and
            // the exception ends UploadAll.
            if (r == null || !partName.StartsWith(r.UploadName + ".prt.", StringComparison.Ordinal))
                throw new InvalidOperationException("The service did not take part " + partName);
            // Records when each part was accepted, locking on the dictionary itself.
            lock (DownloadingFiles)
                DownloadingFiles[partPath] = DateTime.Now;
            File.Delete(partPath);
        }

        /// <summary>
        /// Cuts the file into the parts the service asked for (r.Parts of r.ChunkSize bytes) and
        /// answers how many were written.
        /// </summary>
        public static int AddToUploads(string sourcePath, UploadTxResponse r)
        {
            Directory.CreateDirectory(UploadingPath);
            var buffer = new byte[r.ChunkSize];
            var count = 0;
            using (var source = File.OpenRead(sourcePath))
                for (var part = 1; part <= r.Parts; part++)
                {
                    // Reads up to ChunkSize bytes and does not throw at end of file, so the last
                    // part may be short. With ChunkSize 1000, a 2500-byte file and Parts 3, the
                    // parts hold 1000, 1000 and 500 bytes, and any further parts would be empty.
                    var read = source.ReadAtLeast(buffer, buffer.Length, false);
                    using (var target = File.Create(Path.Combine(UploadingPath, r.UploadName + ".prt." + part.ToString("D4"))))
                        target.Write(buffer, 0, read);
                    count++;
                }
            return count;
        }
    }
}
