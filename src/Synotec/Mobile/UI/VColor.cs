namespace Synotec.Mobile.UI
{
    /// <summary>
    /// A colour as "#RRGGBB" text, with the named colours the screens use. It converts to the
    /// colour text the V elements take (BgColor, FontColor).
    /// </summary>
    public class VColor
    {
        public static readonly VColor White = new VColor("#FFFFFF");
        public static readonly VColor Silver = new VColor("#BDC3C7");
        public static readonly VColor Asbestos = new VColor("#7F8C8D");
        public static readonly VColor Pomegranate = new VColor("#C0392B");
        public static readonly VColor Petroil = new VColor("#1F5F73");
        public static readonly VColor Pale = new VColor("#F4F6F7");
        public static readonly VColor Iceberg = new VColor("#D6EAF8");

        public VColor(string hex)
        {
            Hex = hex;
        }

        public string Hex { get; private set; }

        public static implicit operator string(VColor colour)
        {
            return colour?.Hex;
        }

        public override string ToString()
        {
            return Hex;
        }
    }
}
