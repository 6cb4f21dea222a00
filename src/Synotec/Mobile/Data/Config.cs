using System.IO;
using Synotec.Context.ReStore;
using Synotec.Mobile.Models;

namespace Synotec.Mobile.Data
{
    public static class Config
    {
        /// <summary>
        /// Each screen keeps its files in a folder named by its Id under this one.
        /// </summary>
        public static string ScreenRootDir => Path.Combine(XPlatUtils.ReStoreDirectory, "Screens");

        /// <summary>
        /// Names of the configured values.
        /// </summary>
        public enum Val
        {
            StartScreenId
        }
    }

    /// <summary>
    /// Reads configured values, kept by name among the global values.
    /// </summary>
    public class Configurator
    {
        public string Val(Config.Val name)
        {
            var values = new GlobalValues();
            values.Load();
            string value;
            return values.TryGetValue(name.ToString(), out value) ? value : null;
        }
    }
}
