// Stand-in for WebEye.Controls.Wpf's web camera control (WebEye is not served by any registry here; a camera is a
// device): the control lists one camera, "Stand-in camera", whose frames are the image file named by the environment
// variable CAMERA_IMAGE (any format System.Drawing reads: PNG, JPEG, BMP, GIF). While capturing, the control shows that
// image and GetCurrentImage returns a fresh copy of it on each call, read again from the file (so changing the file
// changes the frame); without the setting or the file there is no frame (null). Not WebEye's own code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WebEye.Controls.Wpf
{
    /// <summary>Names one video capture device.</summary>
    public class WebCameraId
    {
        internal WebCameraId(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class WebCameraControl : UserControl
    {
        private const string ImageSetting = "CAMERA_IMAGE";
        private static readonly WebCameraId StandInCamera = new WebCameraId("Stand-in camera");

        private readonly Image _preview;

        public WebCameraControl()
        {
            _preview = new Image { Stretch = Stretch.Uniform };
            Content = _preview;
        }

        public bool IsCapturing { get; private set; }

        public IEnumerable<WebCameraId> GetVideoCaptureDevices()
        {
            return new[] { StandInCamera };
        }

        public void StartCapture(WebCameraId camera)
        {
            if (camera == null)
                throw new ArgumentNullException("camera");
            if (camera != StandInCamera)
                throw new ArgumentException("Unknown camera: " + camera.Name, "camera");
            IsCapturing = true;

            var file = ImageFile();
            if (file != null)
            {
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                bitmap.UriSource = new Uri(file);
                bitmap.EndInit();
                _preview.Source = bitmap;
            }
        }

        public void StopCapture()
        {
            IsCapturing = false;
            _preview.Source = null;
        }

        /// <summary>The current frame (the caller disposes it), or null while not capturing or with no image file.</summary>
        public System.Drawing.Bitmap GetCurrentImage()
        {
            if (!IsCapturing)
                return null;
            var file = ImageFile();
            if (file == null)
                return null;
            // Read into memory so the file is not held open.
            using (var stream = new MemoryStream(File.ReadAllBytes(file)))
            using (var image = System.Drawing.Image.FromStream(stream))
            {
                return new System.Drawing.Bitmap(image);
            }
        }

        /// <summary>Writes the current frame to a file, in the format its extension names (PNG otherwise).</summary>
        public void SaveCurrentImage(string path)
        {
            using (var frame = GetCurrentImage())
            {
                if (frame == null)
                    throw new InvalidOperationException("The camera has no frame (is it capturing, and does " + ImageSetting + " name an image file?).");
                frame.Save(path, FormatFor(path));
            }
        }

        private static string ImageFile()
        {
            var file = Environment.GetEnvironmentVariable(ImageSetting);
            return !string.IsNullOrWhiteSpace(file) && File.Exists(file) ? Path.GetFullPath(file) : null;
        }

        private static System.Drawing.Imaging.ImageFormat FormatFor(string path)
        {
            switch ((Path.GetExtension(path) ?? "").ToLowerInvariant())
            {
                case ".jpg":
                case ".jpeg":
                    return System.Drawing.Imaging.ImageFormat.Jpeg;
                case ".bmp":
                    return System.Drawing.Imaging.ImageFormat.Bmp;
                case ".gif":
                    return System.Drawing.Imaging.ImageFormat.Gif;
                default:
                    return System.Drawing.Imaging.ImageFormat.Png;
            }
        }
    }
}
