using System.Reflection;
using Synotec.Mobile.Abstraction;
using Synotec.Common;
using System.IO;
using System.IO.IsolatedStorage;

namespace Synotec.Win.Abstraction
{
    public class FileSystem : FileSystemBase
    {
        public static string BinPath;

        static FileSystem()
        {
            // Set once, before first use of the class: the folder containing this assembly.
            BinPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// The application root is the program's data folder on this machine; app recordings are
        /// kept in its "Recordings" folder.
        /// </summary>
        public FileSystem()
        {
            AppRoot = Synotec.Context.AppInfo.DataFolder;
            AppRecordingRoot = Path.Combine(AppRoot, "Recordings");
            Directory.CreateDirectory(AppRoot);
        }

        public override bool FileExists(string filePath)
        {
            return File.Exists(filePath);
        }

        public override void FileDelete(string filePath)
        {
            if (File.Exists(filePath))
                File.Delete(filePath);
        }
    }
}
