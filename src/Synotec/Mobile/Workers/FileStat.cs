using System;
using System.Collections.Generic;
using System.IO;
using ServiceStack;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Mobile.Abstraction;

namespace Synotec.Mobile.Workers
{
    /// <summary>
    /// Describes one file transferred in numbered parts. Parts sit in the app root as
    /// "&lt;Id&gt;.prt.NNNN" and the stat itself as "&lt;Id&gt;.flat".
    /// </summary>
    public class FileStat
    {
        public Guid Id { get; set; }

        /// <summary>
        /// For one time download or web submit, this is zero because we do not want E-Sync Complete
        /// to run into a 404. For Sync and Batch Submit, this is not zero.
        /// </summary>
        public int ProviderId { get; set; }
        public string FileName { get; set; }
        public string DestinationPath { get; set; }
        public int Parts { get; set; }
        public long Bytes { get; set; }
        public TransferType Type { get; set; }
        public int UserId { get; set; }

        /// <summary>
        /// The key is the part number, and the value is the directory name. The directory name is expected to contain many log files.
        /// </summary>
        public Dictionary<int, string> PartLog { get; set; }
        

        public string GetSelfFileName()
        {
            return this.Id + ".flat";
        }

        public string GetPartPath(int part)
        {
            // Part numbers are padded to four digits, so part 7 becomes "<Id>.prt.0007".
            // CanReassemble builds the same name and must stay in step with this.
            return Path.Combine(AppConfig.FileSystem.AppRoot, this.Id + ".prt." + part.ToString("D4"));
        }

        public string GetSelfPath()
        {
            return Path.Combine(AppConfig.FileSystem.AppRoot, this.Id + ".flat");
        }

        public bool CanReassemble()
        {
            var missingPart = 0;
            var currentPart = 0;
            while (true)
            {
                // Checks parts 1 through Parts in order. With Parts zero or less, no file is
                // checked and the result is true.
                if (++currentPart == this.Parts + 1)
                {
                    break;
                }

                if (AppConfig.FileSystem.FileExists(Path.Combine(AppConfig.FileSystem.AppRoot, this.Id + ".prt." + currentPart.ToString("D4"))))
                {
                    continue;
                }
                // Keeps only the last missing part number; any missing part makes the result
                // false.
                missingPart = currentPart;
            }

            return missingPart == 0;
        }

        /// <summary>
        /// Reads a stat written by WriteToDisk from the app root; null when there is none.
        /// </summary>
        public static FileStat Get(string statFileName, FileSystemBase fileSystem)
        {
            var path = Path.Combine(fileSystem.AppRoot, statFileName);
            if (!fileSystem.FileExists(path))
                return null;
            return File.ReadAllText(path).FromJson<FileStat>();
        }

        public void AssembleFileAndMoveToEntryPath(FileSystemBase fileSystem)
        {
            // File.Create truncates an existing destination. Each part is deleted right after its
            // copy, so a missing part throws with earlier parts already appended and gone.
            using (var targetFileStream = File.Create(this.DestinationPath))
            {
                for (var i = 1; i <= this.Parts; i++)
                {
                    var partFilePath = this.GetPartPath(i);
                    if (!fileSystem.FileExists(partFilePath))
                    {
                        throw new Exception("Attempt to access missing part file id " + i);
                    }

                    using (var sourceFileStream = File.OpenRead(partFilePath))
                    {
                        sourceFileStream.CopyTo(targetFileStream);
                    }
                    fileSystem.FileDelete(partFilePath);
                }
            }
        }

        public void DeleteSelfAndParts(FileSystemBase fileSystem)
        {
            for (var i = 1; i <= this.Parts; i++)
            {
                fileSystem.FileDelete(this.GetPartPath(i));
            }
            fileSystem.FileDelete(this.GetSelfPath());
        }

        public void WriteToDisk()
        {
            Directory.CreateDirectory(AppConfig.FileSystem.AppRoot);
            File.WriteAllText(GetSelfPath(), this.ToJson());
        }
    }
}
