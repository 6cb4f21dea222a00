using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using ZXing;
using ZXing.Common;

namespace Synotec.Win.UI.Controls
{
    /// <summary>
    /// ZXing luminance source over a camera frame: the bitmap's pixels are read as 32-bit BGRA
    /// rows and handed to ZXing's RGB source.
    /// </summary>
    public class BitmapLuminanceSource : RGBLuminanceSource
    {
        public BitmapLuminanceSource(Bitmap bitmap)
            : base(ReadPixels(bitmap), bitmap.Width, bitmap.Height, RGBLuminanceSource.BitmapFormat.BGRA32)
        {
        }

        /// <summary>
        /// The reader the scanner decodes its frames with: only the given formats (all when null)
        /// and code lengths (any when null), searched thoroughly, the code amid other content (not
        /// a pure barcode image).
        /// </summary>
        public static MultiFormatReader CreateReader(List<BarcodeFormat> supportedFormats, int[] allowedLengths)
        {
            var reader = new MultiFormatReader();
            reader.Hints = new DecodingOptions() { PossibleFormats = supportedFormats, AllowedLengths = allowedLengths, TryHarder = true, PureBarcode = false }.Hints;
            return reader;
        }

        private static byte[] ReadPixels(Bitmap bitmap)
        {
            int width = bitmap.Width;
            int height = bitmap.Height;
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            try
            {
                // Stride may be wider than the row, so each row is copied on its own.
                byte[] pixels = new byte[width * height * 4];
                for (int y = 0; y < height; y++)
                {
                    Marshal.Copy(data.Scan0 + y * data.Stride, pixels, y * width * 4, width * 4);
                }
                return pixels;
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
        }
    }
}
