using System.IO;
using Synotec.Context.ReStore;

namespace Synotec.Mobile
{
    /// <summary>
    /// The current provider's folders.
    /// </summary>
    public static class Paths
    {
        public static string Docs(string fileName)
        {
            return Path.Combine(XPlatUtils.ReStoreDirectory, "Docs", fileName);
        }

        /// <summary>
        /// Where the sketch screen writes its drawings before they are handed to their widget.
        /// </summary>
        public static string TempSketches
        {
            get { return Path.Combine(XPlatUtils.ReStoreDirectory, "Temp", "Sketches"); }
        }
    }
}
