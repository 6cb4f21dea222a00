using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Synotec.Common
{
    public enum LogLevel
    {
        Info
    }

    /// <summary>
    /// Services the shared code calls without knowing the platform.
    /// </summary>
    public static class Services
    {
        /// <summary>
        /// Writes one trace line: level, message and the properties as key=value pairs.
        /// </summary>
        public static void Log(LogLevel level, string message, Dictionary<string, string> properties = null)
        {
            var props = properties == null ? "" : " " + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value));
            Trace.WriteLine($"[{level}] {message}{props}");
        }
    }
}
