namespace Synotec.Mobile.UI
{
    /// <summary>
    /// Space around (margin) or inside (padding) an element, per side, in device-independent units.
    /// </summary>
    public class VMargin
    {
        public VMargin(int all) : this(all, all, all, all)
        {
        }

        /// <summary>
        /// Sides in the order top, right, bottom, left.
        /// </summary>
        public VMargin(int top, int right, int bottom, int left)
        {
            Top = top;
            Right = right;
            Bottom = bottom;
            Left = left;
        }

        public int Top { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }
        public int Left { get; set; }

        public static implicit operator VMargin(int all)
        {
            return new VMargin(all);
        }

        /// <summary>
        /// Text as WPF writes a Thickness: "all", "leftRight,topBottom" or "left,top,right,bottom".
        /// </summary>
        public static implicit operator VMargin(string text)
        {
            var t = (System.Windows.Thickness)new System.Windows.ThicknessConverter().ConvertFromInvariantString(text);
            return new VMargin((int)t.Top, (int)t.Right, (int)t.Bottom, (int)t.Left);
        }
    }
}
