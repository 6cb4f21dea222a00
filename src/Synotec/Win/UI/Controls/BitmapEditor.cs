using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Synotec.Win.UI.Controls
{
	/// <summary>
	/// Pixel and brush helpers of the colour picker.
	/// </summary>
	public static class BitmapEditor
	{
		/// <summary>
		/// Colour of the pixel under (x, y), given in the image's own units; points outside the
		/// bitmap are moved to its nearest edge. A null image gives black.
		/// </summary>
		public static Color GetColorAt(BitmapSource image, int x, int y)
		{
			if (image == null)
				return Colors.Black;

			BitmapSource bgra = new FormatConvertedBitmap(image, PixelFormats.Bgra32, null, 0d);
			// Image units are device-independent: scale them to pixels.
			int px = (int)(x * bgra.PixelWidth / Math.Max(1d, image.Width));
			int py = (int)(y * bgra.PixelHeight / Math.Max(1d, image.Height));
			px = Math.Max(0, Math.Min(bgra.PixelWidth - 1, px));
			py = Math.Max(0, Math.Min(bgra.PixelHeight - 1, py));

			byte[] pixel = new byte[4];
			bgra.CopyPixels(new System.Windows.Int32Rect(px, py, 1, 1), pixel, 4, 0);
			return Color.FromArgb(pixel[3], pixel[2], pixel[1], pixel[0]);
		}

		/// <summary>
		/// Black for a light colour and white for a dark one, judged by its perceived brightness.
		/// </summary>
		public static Brush GetContrast(Color color)
		{
			double luma = (0.299d * color.R + 0.587d * color.G + 0.114d * color.B) / 255d;
			return luma > 0.5d ? Brushes.Black : Brushes.White;
		}

		/// <summary>
		/// Brush of a colour name or "#AARRGGBB" text.
		/// </summary>
		public static Brush GetBrush(string color)
		{
			return (Brush)new BrushConverter().ConvertFromString(color);
		}
	}
}
