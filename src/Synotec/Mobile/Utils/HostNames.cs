using System;
using System.IO;
using System.Text;
using Synotec.Context;

namespace Synotec.Mobile.Utils
{
    /// <summary>
    /// The addresses of one provider's service, and the folders its files are kept in here.
    /// </summary>
    public class HostNames
    {
        public HostNames(string url)
        {
            Transfer = (url ?? string.Empty).TrimEnd('/');
        }

        /// <summary>
        /// Base URL the provider's files are transferred from.
        /// </summary>
        public string Transfer { get; }

        private static string HostDirectory(string url, string folder)
        {
            Uri uri;
            var host = Uri.TryCreate(url, UriKind.Absolute, out uri) ? uri.Host + (uri.IsDefaultPort ? "" : "_" + uri.Port) : "local";
            var dir = Path.Combine(AppInfo.DataFolder, "Hosts", host, folder);
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string GetIconCacheDirectory(string url)
        {
            return HostDirectory(url, "Icons");
        }

        public static string GetAssetsDirectory(string url)
        {
            return HostDirectory(url, "Assets");
        }

        /// <summary>
        /// The key arrives Base64-encoded.
        /// </summary>
        public static string DecryptPublicKey(string publicKey)
        {
            return string.IsNullOrEmpty(publicKey) ? publicKey : Encoding.UTF8.GetString(Convert.FromBase64String(publicKey));
        }
    }
}
