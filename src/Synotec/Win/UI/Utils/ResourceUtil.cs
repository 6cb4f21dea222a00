using System;
using System.IO;
using System.Linq;
using System.Windows.Media;
using Synotec.Win.UI.Converters;

namespace Synotec.Win.UI.Utils
{
    public static class ResourceUtil
    {
        private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg", ".gif", ".bmp", ".ico" };

        /// <summary>
        /// Image of an icon name: a name without an image extension is a PNG in the program's
        /// Images folder, e.g. "save.white" gives Images/save.white.png; a path is used as given.
        /// </summary>
        public static ImageSource GetImage(string name)
        {
            string path = name;
            if (!ImageExtensions.Contains(Path.GetExtension(name).ToLowerInvariant()))
            {
                path = name + ".png";
            }
            if (path.IndexOf('/') < 0 && path.IndexOf('\\') < 0)
            {
                path = "Images/" + path;
            }
            return ResolveImage.Resolve(path);
        }
    }
}
