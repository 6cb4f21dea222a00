using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Synotec.Win.UI.Converters
{
    /// <summary>
    /// Image of a path: an absolute URI (http, file, pack) as it is, a file on disk, or else a
    /// resource of this program, e.g. "Images/btn_right.png". Also usable as a binding converter.
    /// </summary>
    public class ResolveImage : IValueConverter
    {
        public static ImageSource Resolve(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return null;

            Uri uri;
            if (!Uri.TryCreate(path, UriKind.Absolute, out uri))
            {
                if (File.Exists(path))
                    uri = new Uri(Path.GetFullPath(path), UriKind.Absolute);
                else
                    uri = new Uri("pack://application:,,,/" + path.Replace('\\', '/').TrimStart('/'), UriKind.Absolute);
            }

            BitmapImage image = new BitmapImage();
            image.BeginInit();
            // Files are read at once, so they are not kept locked.
            image.CacheOption = uri.IsFile ? BitmapCacheOption.OnLoad : BitmapCacheOption.Default;
            image.UriSource = uri;
            image.EndInit();
            return image;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Resolve(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
