// Stand-in for ImageTools (not served by any registry here): loading an image from a stream and telling a GIF from
// other images, as the program's sketch and section widgets do. It reads the file's signature itself; it decodes no
// pixels. Not ImageTools' own code.
using System;
using System.IO;
using ImageTools.IO.Gif;

namespace ImageTools
{
    /// <summary>An image read from a stream.</summary>
    public class ExtendedImage
    {
        /// <summary>
        /// Reads the image in the stream (from its start when the stream can seek; the position is put back afterwards):
        /// a GIF gives a ReadableWriteableGifImage, a PNG, JPEG or BMP an ExtendedImage. Anything else throws
        /// NotSupportedException.
        /// </summary>
        public static ExtendedImage Load(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");

            long? start = stream.CanSeek ? stream.Position : (long?)null;
            try
            {
                if (start != null)
                    stream.Position = 0;
                var d = new byte[8];
                int read = 0, n;
                while (read < d.Length && (n = stream.Read(d, read, d.Length - read)) > 0)
                    read += n;

                if (read >= 6 && d[0] == 'G' && d[1] == 'I' && d[2] == 'F' && d[3] == '8' && (d[4] == '7' || d[4] == '9') && d[5] == 'a')
                    return new ReadableWriteableGifImage();
                if (read == 8 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G' && d[4] == 0x0D && d[5] == 0x0A && d[6] == 0x1A && d[7] == 0x0A)
                    return new ExtendedImage();
                if (read >= 2 && d[0] == 'B' && d[1] == 'M')
                    return new ExtendedImage();
                if (read >= 3 && d[0] == 0xFF && d[1] == 0xD8 && d[2] == 0xFF)
                    return new ExtendedImage();
                throw new NotSupportedException("Image cannot be loaded: the stream holds no GIF, PNG, JPEG or BMP image.");
            }
            finally
            {
                if (start != null)
                    stream.Position = start.Value;
            }
        }
    }
}

namespace ImageTools.IO.Gif
{
    /// <summary>A GIF image.</summary>
    public class ReadableWriteableGifImage : ExtendedImage
    {
    }
}
