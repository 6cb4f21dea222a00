using System.IO;

namespace Synotec.Common
{
    /// <summary>
    /// Folders the program writes its working files in.
    /// </summary>
    public static class CxPaths
    {
        /// <summary>
        /// Where a file is written while it is being recorded or fetched, before it becomes an
        /// answer (ends with a separator).
        /// </summary>
        public static readonly string PATH_TEMP_SOURCE_DATA = Path.Combine(Path.GetTempPath(), "Synotec", "source") + Path.DirectorySeparatorChar;
    }
}
