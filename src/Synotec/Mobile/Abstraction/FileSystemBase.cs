using System.IO;

namespace Synotec.Mobile.Abstraction {
    /// <summary>
    /// Every member is a no-op default. Reads return null, false or 0 until a platform subclass
    /// overrides them.
    /// </summary>
    public abstract class FileSystemBase {

        /// <summary>
        /// System application root. This is where client and image folder reside (/app-dev
        /// by default)
        /// </summary>
        public string AppRoot { get; protected set; }

        /// <summary>
        /// The user root, provided as a container for data relevant to a specific user (/app-dev/[userId] for
        /// instance)
        /// </summary>
        public string UserRoot { get; protected set; }

        public string TempFilesRoot { get; protected set; }

        public string AppRecordingRoot { get; protected set; }

        /// <summary>
        /// Does nothing in the base, so UserRoot stays unset unless a subclass assigns it.
        /// </summary>
        public virtual void SetUserRoot(int userId) { }

        /// <summary>		
        /// Ensures that a directory exists, but does not wipe existing contents		
        /// </summary>		
        /// <param name="dirPath">The directory path.</param>		
        public virtual void DirectoryCreate(string dirPath) { }

        /// <summary>		
        /// Moves a directory.		
        /// </summary>		
        /// <param name="fromPath">From path.</param>		
        /// <param name="toPath">To path.</param>		
        public virtual void DirectoryMove(string fromPath, string toPath) { }

        /// <summary>		
        /// Deletes a directory and all sub-files.		
        /// </summary>		
        /// <param name="dirPath">The directory path.</param>		
        public virtual void DirectoryDelete(string dirPath) {}

        /// <summary>
        /// Returns a list of file names in the specified directory.
        /// </summary>
        /// <param name="dirPath">The directory path.</param>
        public virtual string[] DirectoryList(string dirPath, bool recurse = false) { return null; }

        public virtual void DirectoryCreateArchive(string sourcePath, string targetPath) { }

        /// <summary>
        /// The base always answers false, as if the file were absent.
        /// </summary>
        public virtual bool FileExists(string filePath) { return false; }

        public virtual void FileDelete(string filePath)     { }

        public virtual FileStream FileOpen(string filePath, FileMode mode) { return null; }

        /// <summary>
        /// isServerFile defaults to false; only the overriding implementation gives it meaning.
        /// </summary>
        public virtual string FileReadText(string filePath, bool IsEncrypted, bool isServerFile = false) { return null; }

        public virtual byte[] FileReadBytes(string filePath, bool IsEncrypted) { return null; }

        public virtual void FileWriteText(string filePath, string contents, bool IsEncrypted) { }

        public virtual void FileWriteBytes(string filePath, byte[] contents, bool IsEncrypted) { }

        public virtual void FileCopy(string fromFilePath, string toFilePath) { }

        public virtual void FileCopyAndEncrypt(string fromFilePath, string toFilePath) { }

        public virtual void FileCopyAndDecrypt(string fromFilePath, string toFilePath) { }

        /// <summary>
        /// The base reports 0 for any path, including one that does not exist.
        /// </summary>
        public virtual long FileLength(string filePath) { return 0; }
    }
}
