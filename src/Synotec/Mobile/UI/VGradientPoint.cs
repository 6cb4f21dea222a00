/*
 * A gradient stop: a color given as text and its offset.
 */
namespace Synotec.Mobile.UI
{
    public class VGradientPoint
    {
        public string Color { get; set; }

        public double Offset { get; set; }
    }
}
