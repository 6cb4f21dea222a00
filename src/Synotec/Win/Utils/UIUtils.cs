using System.Windows.Media;

namespace Synotec.Win.Utils
{
    /// <summary>
    /// Small WPF helpers shared by the controls.
    /// </summary>
    public static class UIUtils
    {
        /// <summary>
        /// Parses a colour name or "#AARRGGBB"/"#RRGGBB" text into a frozen brush, e.g. "#FFFFFF"
        /// gives white. Frozen, so it can be a dependency property default.
        /// </summary>
        public static Brush ToBrush(string color)
        {
            Brush brush = (Brush)new BrushConverter().ConvertFromString(color);
            brush.Freeze();
            return brush;
        }

        /// <summary>
        /// The number with a leading zero below 10, e.g. 5 gives "05" and 12 gives "12".
        /// </summary>
        public static string WithPreNum(this int value)
        {
            return value.ToString("00");
        }
    }
}
