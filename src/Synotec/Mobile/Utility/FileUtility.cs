using System;
using System.IO;

namespace Synotec.Mobile.Utility
{
    /// <summary>
    /// File checks.
    /// </summary>
    public static class FileUtility
    {
        /// <summary>
        /// The value names a picture: an existing file, or a web address, of an image type.
        /// </summary>
        public static bool IsValidImage(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return false;
            var ext = Path.GetExtension(value.Split('?')[0]).ToLowerInvariant();
            var isImage = ext == ".png" || ext == ".jpg" || ext == ".jpeg" || ext == ".gif" || ext == ".bmp";
            return isImage && (File.Exists(value) || Uri.IsWellFormedUriString(value, UriKind.Absolute));
        }
    }
}
