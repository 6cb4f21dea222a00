using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile.Abstraction;

namespace Synotec.Win.Utils
{
    /// <summary>
    /// Writes the watermark text into an image file on the desktop (GDI+): the text on a box of
    /// BgColor, in the Style's colour, size and decor, at the Alignment's corner or edge.
    /// </summary>
    public class WinImageWatermarker : ImageWatermarker
    {
        /// <summary>
        /// Draws the text into the image and writes it back to the same file in its own format. An
        /// empty text leaves the file as it is.
        /// </summary>
        public override void ApplyToFile(string filePath)
        {
            var text = TextFn();
            if (string.IsNullOrEmpty(text) || !File.Exists(filePath))
                return;

            Bitmap marked;
            ImageFormat format;
            // The file is read into memory first, so it can be written again under its own name.
            using (var source = Image.FromStream(new MemoryStream(File.ReadAllBytes(filePath))))
            {
                format = source.RawFormat;
                marked = new Bitmap(source.Width, source.Height, PixelFormat.Format32bppArgb);
                using (var g = Graphics.FromImage(marked))
                {
                    g.DrawImage(source, 0, 0, source.Width, source.Height);
                    var style = Style;
                    // The font grows with the picture: about a 40th of its height for Medium.
                    float scale = style.Size == ScreenDesignSize.Small ? 0.7f : style.Size == ScreenDesignSize.Large ? 1.4f : 1f;
                    float emSize = Math.Max(8f, source.Height / 40f * scale);
                    var fontStyle = style.Decor == ScreenDesignDecor.Bold ? FontStyle.Bold : style.Decor == ScreenDesignDecor.Italic ? FontStyle.Italic : FontStyle.Regular;
                    using (var font = new Font(FontFamily.GenericSansSerif, emSize, fontStyle, GraphicsUnit.Pixel))
                    using (var fore = new SolidBrush(ColorOf(style.Color ?? ScreenDesignFontStyle.DefaultColor)))
                    using (var back = new SolidBrush(ColorOf(BgColor)))
                    {
                        var size = g.MeasureString(text, font);
                        var box = Place(Alignment, source.Width, source.Height, size.Width + 2 * PADDING, size.Height + 2 * PADDING);
                        g.FillRectangle(back, box);
                        g.DrawString(text, font, fore, box.X + PADDING, box.Y + PADDING);
                    }
                }
            }
            using (marked)
            {
                marked.Save(filePath, format.Guid == ImageFormat.MemoryBmp.Guid ? ImageFormat.Png : format);
            }
        }

        /// <summary>
        /// Back to the defaults: no text, the default box colour, style and alignment.
        /// </summary>
        public override void ClearInstance()
        {
            TextFn = null;
            BgColor = null;
            Style = null;
            Alignment = ScreenDesignAlignment.BottomLeft;
        }

        /// <summary>
        /// The box at the aligned place, EDGEOFFSET in from the picture's edges.
        /// </summary>
        private static RectangleF Place(ScreenDesignAlignment alignment, int width, int height, float boxWidth, float boxHeight)
        {
            var name = alignment.ToString();
            float x = name.EndsWith("Left") ? EDGEOFFSET : name.EndsWith("Right") ? width - boxWidth - EDGEOFFSET : (width - boxWidth) / 2;
            float y = name.StartsWith("Top") ? EDGEOFFSET : name.StartsWith("Bottom") ? height - boxHeight - EDGEOFFSET : (height - boxHeight) / 2;
            return new RectangleF(x, y, boxWidth, boxHeight);
        }

        /// <summary>
        /// A colour as "#RRGGBB", "#AARRGGBB", a colour name or "rgba(r, g, b, a)" (a from 0 to 1).
        /// </summary>
        private static Color ColorOf(string text)
        {
            var rgba = Regex.Match(text, @"rgba?\(\s*(\d+)\s*,\s*(\d+)\s*,\s*(\d+)\s*(?:,\s*([\d.]+)\s*)?\)");
            if (rgba.Success)
            {
                int alpha = rgba.Groups[4].Success ? (int)Math.Round(double.Parse(rgba.Groups[4].Value, CultureInfo.InvariantCulture) * 255) : 255;
                return Color.FromArgb(alpha, int.Parse(rgba.Groups[1].Value), int.Parse(rgba.Groups[2].Value), int.Parse(rgba.Groups[3].Value));
            }
            return ColorTranslator.FromHtml(text);
        }
    }
}
