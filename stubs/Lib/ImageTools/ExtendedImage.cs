// Stand-in for ImageTools (not served by any registry here): loading an image from a stream and telling a GIF from
// other images, as the program's sketch and section widgets do. It reads the file headers itself (GIF fully walked to
// count its frames; PNG, JPEG and BMP sizes from their headers); it decodes no pixels. Not ImageTools' own code.
using System;
using System.IO;
using ImageTools.IO.Gif;

namespace ImageTools
{
    /// <summary>An image read from a stream: its size in pixels.</summary>
    public class ExtendedImage
    {
        public int PixelWidth { get; protected set; }
        public int PixelHeight { get; protected set; }

        protected ExtendedImage(int width, int height)
        {
            PixelWidth = width;
            PixelHeight = height;
        }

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
                var data = ReadAll(stream);

                if (GifDecoder.IsGif(data))
                    return GifDecoder.Decode(data);
                if (IsPng(data))
                    return new ExtendedImage(BigEndian(data, 16), BigEndian(data, 20));
                if (data.Length >= 26 && data[0] == 'B' && data[1] == 'M')
                    return new ExtendedImage(BitConverter.ToInt32(data, 18), Math.Abs(BitConverter.ToInt32(data, 22)));
                if (data.Length >= 3 && data[0] == 0xFF && data[1] == 0xD8 && data[2] == 0xFF)
                    return JpegSize(data);
                throw new NotSupportedException("Image cannot be loaded: the stream holds no GIF, PNG, JPEG or BMP image.");
            }
            finally
            {
                if (start != null)
                    stream.Position = start.Value;
            }
        }

        private static byte[] ReadAll(Stream stream)
        {
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                return copy.ToArray();
            }
        }

        private static bool IsPng(byte[] d)
        {
            byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            if (d.Length < 24)
                return false;
            for (int i = 0; i < signature.Length; i++)
                if (d[i] != signature[i])
                    return false;
            return true;
        }

        private static int BigEndian(byte[] d, int at)
        {
            return (d[at] << 24) | (d[at + 1] << 16) | (d[at + 2] << 8) | d[at + 3];
        }

        /// <summary>Walks the JPEG segments to the first start-of-frame marker, which holds the size.</summary>
        private static ExtendedImage JpegSize(byte[] d)
        {
            int i = 2;
            while (i + 9 < d.Length)
            {
                if (d[i] != 0xFF)
                    break;
                byte marker = d[i + 1];
                int length = (d[i + 2] << 8) | d[i + 3];
                bool startOfFrame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                if (startOfFrame)
                    return new ExtendedImage((d[i + 7] << 8) | d[i + 8], (d[i + 5] << 8) | d[i + 6]);
                i += 2 + length;
            }
            throw new NotSupportedException("Image cannot be loaded: the JPEG data has no frame header.");
        }
    }
}

namespace ImageTools.IO.Gif
{
    /// <summary>A GIF image: its size and the number of frames it holds (more than one for an animation).</summary>
    public class ReadableWriteableGifImage : ExtendedImage
    {
        public ReadableWriteableGifImage(int width, int height, int frameCount)
            : base(width, height)
        {
            FrameCount = frameCount;
        }

        public int FrameCount { get; private set; }
    }

    /// <summary>Reads a GIF's logical screen size and walks its blocks to count the frames.</summary>
    internal static class GifDecoder
    {
        public static bool IsGif(byte[] d)
        {
            return d.Length >= 13 && d[0] == 'G' && d[1] == 'I' && d[2] == 'F' && d[3] == '8'
                && (d[4] == '7' || d[4] == '9') && d[5] == 'a';
        }

        public static ReadableWriteableGifImage Decode(byte[] d)
        {
            int width = d[6] | (d[7] << 8);
            int height = d[8] | (d[9] << 8);
            int i = 13;
            if ((d[10] & 0x80) != 0)
                i += 3 * (1 << ((d[10] & 0x07) + 1));

            int frames = 0;
            while (i < d.Length)
            {
                byte block = d[i++];
                if (block == 0x3B) // trailer
                    break;
                if (block == 0x21) // extension: label, then sub-blocks
                {
                    i++;
                    i = SkipSubBlocks(d, i);
                }
                else if (block == 0x2C) // image descriptor, local colour table, LZW minimum code size, data sub-blocks
                {
                    if (i + 9 > d.Length)
                        throw new InvalidDataException("GIF image descriptor is cut short.");
                    byte packed = d[i + 8];
                    i += 9;
                    if ((packed & 0x80) != 0)
                        i += 3 * (1 << ((packed & 0x07) + 1));
                    i++;
                    i = SkipSubBlocks(d, i);
                    frames++;
                }
                else
                {
                    throw new InvalidDataException("GIF data holds an unknown block 0x" + block.ToString("X2") + ".");
                }
            }
            return new ReadableWriteableGifImage(width, height, frames);
        }

        private static int SkipSubBlocks(byte[] d, int i)
        {
            while (i < d.Length)
            {
                int size = d[i++];
                if (size == 0)
                    break;
                i += size;
            }
            return i;
        }
    }
}
