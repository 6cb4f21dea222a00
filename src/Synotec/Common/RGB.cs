namespace Synotec.Common
{
    /// <summary>
    /// A colour as its red, green and blue parts (0-255 each).
    /// </summary>
    public class RGB
    {
        public RGB(int r, int g, int b)
        {
            R = r;
            G = g;
            B = b;
        }

        public int R { get; set; }

        public int G { get; set; }

        public int B { get; set; }
    }
}
