/*
 * Extension helpers convert the V layer's values into WPF ones: gradient point lists into vertical
 * brushes, VImage paths into bitmaps, and VFontStyle into a FontStyle and FontWeight pair. A
 * UI-thread guard and a data-context helper link V elements to native elements. The VFontStyle
 * mapping expresses Bold only through the weight and Italic only through the style, and
 * ApplyFontStyle sets both on a Control or a TextBlock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Synotec.Mobile.UI
{
    public static class VUtils
    {
        public static bool EnsureOnUiThread()
        {
            // Returns true on the UI thread and throws otherwise, so it never returns false. It
            // needs Application.Current to exist.
            if (Application.Current.Dispatcher.CheckAccess()) return true;
            throw new NotOnUiThreadException();
        }
        /// <summary>
        /// Makes the V element the data context of the native element, so bindings in its
        /// template read the V element.
        /// </summary>
        public static void AttachVElement(this FrameworkElement element, VElement velement)
        {
            element.DataContext = velement;
        }
        public static LinearGradientBrush ToBrush(this List<VGradientPoint> vpoints)
        {
            // Each colour string goes through ColorConverter, so named colours and hex forms are
            // accepted and an unparseable string throws. Offsets are copied as given, for example
            // 0 for the top and 1 for the bottom.
            var stops = vpoints.Select(v => new GradientStop { Color = (Color)ColorConverter.ConvertFromString(v.Color), Offset = v.Offset, }).ToArray();


            // StartPoint (0,0) and EndPoint (0,1) in relative coordinates give a top-to-bottom
            // gradient. An empty list yields a brush with no stops.
            return new LinearGradientBrush
            {
                GradientStops = new GradientStopCollection(stops),
                StartPoint = new Point(0, 0),
                EndPoint = new Point(0, 1)
            };
        }

        public static BitmapImage ToBitmap(this VImage vimg)
        {

            BitmapImage photo = new BitmapImage();
            // UriSource has to be set between BeginInit and EndInit for the image to load from it.
            photo.BeginInit();
            // RelativeOrAbsolute accepts both kinds of path; a null Path makes the Uri constructor
            // throw.
            photo.UriSource = new Uri(vimg.Path, UriKind.RelativeOrAbsolute);
            photo.EndInit();
            return photo;
        }
        public static FontStyle ToFontStyle(this VFontStyle vstyle)
        {
            switch (vstyle)
            {
                case VFontStyle.Normal: return FontStyles.Normal;
                // Bold keeps the Normal style because ToFontWeight supplies the boldness.
                case VFontStyle.Bold: return FontStyles.Normal;
                case VFontStyle.Italic: return FontStyles.Italic;
                default: return FontStyles.Normal;
            }
        }
        /// <summary>
        /// The nullable overload maps null to Normal through the default case.
        /// </summary>
        public static FontStyle ToFontStyle(this VFontStyle? vstyle)
        {
            switch (vstyle)
            {
                case VFontStyle.Normal: return FontStyles.Normal;
                case VFontStyle.Bold: return FontStyles.Normal;
                case VFontStyle.Italic: return FontStyles.Italic;
                default: return FontStyles.Normal;
            }
        }
        public static FontWeight ToFontWeight(this VFontStyle vstyle)
        {
            switch (vstyle)
            {
                case VFontStyle.Normal: return FontWeights.Normal;
                case VFontStyle.Bold: return FontWeights.Bold;
                case VFontStyle.Italic: return FontWeights.Normal;
                default: return FontWeights.Normal;
            }
        }
        public static FontWeight ToFontWeight(this VFontStyle? vstyle)
        {
            // A null style falls through to FontWeights.Normal.
            switch (vstyle)
            {
                case VFontStyle.Normal: return FontWeights.Normal;
                case VFontStyle.Bold: return FontWeights.Bold;
                case VFontStyle.Italic: return FontWeights.Normal;
                default: return FontWeights.Normal;
            }
        }

        /// <summary>
        /// Setting both style and weight is needed because VFontStyle.Bold affects only the weight
        /// and Italic only the style.
        /// </summary>
        public static void ApplyFontStyle(this Control ctl, VFontStyle vstyle)
        {
            ctl.FontStyle = vstyle.ToFontStyle();
            ctl.FontWeight = vstyle.ToFontWeight();
        }
        public static void ApplyFontStyle(this TextBlock tb, VFontStyle vstyle)
        {
            tb.FontStyle = vstyle.ToFontStyle();
            tb.FontWeight = vstyle.ToFontWeight();
        }

    }
    public class NotOnUiThreadException : Exception
    {
    }
}
