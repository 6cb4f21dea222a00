using System.IO;
using System.Linq;
using Synotec.Context.ReStore;

namespace Synotec.Mobile
{
    /// <summary>
    /// Where the current provider's files are kept.
    /// </summary>
    public class ApplicationConfig
    {
        public static ApplicationConfig Instance { get; } = new ApplicationConfig();

        /// <summary>
        /// A path under the data sources folder, e.g. ("JSON", "&lt;Id&gt;.jsv").
        /// </summary>
        public string GetAppDataSourcesPath(params string[] parts)
        {
            return Path.Combine(new[] { XPlatUtils.ReStoreDirectory, "DataSources" }.Concat(parts).ToArray());
        }
    }
}
