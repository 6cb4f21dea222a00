/*
 * Decodes the GIF again from the bitmap's URI or stream, composes each frame onto a full-size
 * canvas with the earlier result underneath, and plays the composed frames as discrete key frames
 * of an animation on Image.Source. The original source stays in place underneath, so it is what
 * shows whenever no animation is started.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace Synotec.Win.UI.Converters
{
    /// <summary>
    /// Plays an animated GIF in an Image: each frame is drawn over the ones before it at its own
    /// offset (so partial frames show the true state of the picture), and the frames run in a
    /// loop at their own delays. A picture with one frame is shown as it is.
    /// </summary>
    public static class TrueStateAnimatedGif
    {
        /// <summary>
        /// GIF frames without a delay run at 10 frames a second.
        /// </summary>
        private const int DefaultDelayMs = 100;

        public static void SetAnimatedSource(Image image, ImageSource source)
        {
            // Any running animation is removed first; otherwise it would go on hiding the newly
            // set Source.
            image.BeginAnimation(Image.SourceProperty, null);
            image.Source = source;

            BitmapImage bitmap = source as BitmapImage;
            if (bitmap == null)
                return;

            BitmapDecoder decoder;
            if (bitmap.UriSource != null)
                decoder = BitmapDecoder.Create(bitmap.UriSource, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            else if (bitmap.StreamSource != null)
            {
                // The bitmap has already read the stream, so it is rewound before decoding again.
                bitmap.StreamSource.Position = 0;
                decoder = BitmapDecoder.Create(bitmap.StreamSource, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            }
            else
                return;

            GifBitmapDecoder gif = decoder as GifBitmapDecoder;
            // A picture that is not a GIF, or a GIF with a single frame, keeps the still Source
            // set above.
            if (gif == null || gif.Frames.Count < 2)
                return;

            int width = gif.Frames[0].PixelWidth;
            int height = gif.Frames[0].PixelHeight;
            ObjectAnimationUsingKeyFrames animation = new ObjectAnimationUsingKeyFrames();
            TimeSpan time = TimeSpan.Zero;
            BitmapSource previous = null;

            foreach (BitmapFrame frame in gif.Frames)
            {
                BitmapMetadata metadata = frame.Metadata as BitmapMetadata;
                double left = ReadUShort(metadata, "/imgdesc/Left");
                double top = ReadUShort(metadata, "/imgdesc/Top");
                // GIF delays are in hundredths of a second, so a stored 5 gives 50 ms.
                int delay = (int)ReadUShort(metadata, "/grctlext/Delay") * 10;

                DrawingVisual visual = new DrawingVisual();
                using (DrawingContext context = visual.RenderOpen())
                {
                    // Each composite starts from the previous one, so it holds every earlier
                    // frame's pixels.
                    if (previous != null)
                        context.DrawImage(previous, new Rect(0, 0, width, height));
                    context.DrawImage(frame, new Rect(left, top, frame.PixelWidth, frame.PixelHeight));
                }
                RenderTargetBitmap composed = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
                composed.Render(visual);
                composed.Freeze();

                animation.KeyFrames.Add(new DiscreteObjectKeyFrame(composed, KeyTime.FromTimeSpan(time)));
                // Key times are running sums: delays 50, 0 and 30 give times 0, 50 and 150 ms,
                // because the 0 becomes 100.
                time += TimeSpan.FromMilliseconds(delay > 0 ? delay : DefaultDelayMs);
                previous = composed;
            }

            // The duration ends after the last frame's delay (180 ms in that example), so the last
            // frame is held for its own delay before the loop restarts.
            animation.Duration = time;
            animation.RepeatBehavior = RepeatBehavior.Forever;
            image.BeginAnimation(Image.SourceProperty, animation);
        }

        private static double ReadUShort(BitmapMetadata metadata, string query)
        {
            if (metadata == null || !metadata.ContainsQuery(query))
                return 0;
            object value = metadata.GetQuery(query);
            // A missing or non-ushort value gives 0, which places the frame at the origin or falls
            // back to the default delay.
            return value is ushort ? (ushort)value : 0;
        }
    }
}
