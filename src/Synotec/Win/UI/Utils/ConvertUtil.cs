using System;
using System.Windows.Media;
using MahApps.Metro.Controls;

namespace Synotec.Win.UI.Utils
{
    /// <summary>
    /// Turns the V layer's plain values into WPF ones.
    /// </summary>
    public static class ConvertUtil
    {
        /// <summary>
        /// Brush of a colour name or "#AARRGGBB"/"#RRGGBB" text, e.g. "white" or "#FF0000".
        /// </summary>
        public static Brush ToWindowsBrush(string color)
        {
            return (Brush)new BrushConverter().ConvertFromString(color);
        }

        /// <summary>
        /// Window edge of a position name ("Top", "Bottom", "Left", "Right", any case); any other
        /// name gives Bottom.
        /// </summary>
        public static Position ToWindowsPlacement(string position)
        {
            Position result;
            if (Enum.TryParse(position, true, out result))
                return result;
            return Position.Bottom;
        }
    }
}
