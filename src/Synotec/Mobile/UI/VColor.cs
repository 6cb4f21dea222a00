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
        public static readonly VColor Pumpkin = new VColor("#D35400");
        public static readonly VColor Petroil = new VColor("#1F5F73");
        public static readonly VColor Pale = new VColor("#F4F6F7");
        public static readonly VColor Iceberg = new VColor("#D6EAF8");
        public static readonly VColor Blue = new VColor("#1E6FD9");
        public static readonly VColor DarkBlue = new VColor("#1B2A4A");
        public static readonly VColor DarkRed = new VColor("#8B0000");
        public static readonly VColor IntenzeRed = new VColor("#E3001B");
        public static readonly VColor Grey = new VColor("#808080");
        public static readonly VColor DarkGrey = new VColor("#505050");
        public static readonly VColor LightBrown = new VColor("#C58A3E");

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
