/*
 * A webcam preview with start, stop and capture buttons, all taken from the control template,
 * which must be applied before any of them work. StartCamera stops any running capture, starts the
 * camera selected in the list and keeps the given path. The capture button saves the current frame
 * to that path, shows it in the preview image with the path in its Tag, and raises PhotoCaptured.
 * A failed save goes to ErrorOccurred instead, and no preview or PhotoCaptured follows it. Dispose
 * stops the camera and lets go of events, parts and handlers.
 */
using Synotec.Common;
using WebEye.Controls.Wpf;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.Timers;
using GMap.NET.WindowsPresentation;
using GMap.NET.MapProviders;
using GMap.NET;
using System.Linq;

namespace Synotec.Win.UI.Controls
{
    public class PhotoCapturer : Control, IDisposable
    {
        /// <summary>
        /// Carries empty EventArgs; the saved file is the path last passed to a StartCamera that
        /// started a camera.
        /// </summary>
        public event EventHandler PhotoCaptured;
        public event EventHandler<Exception> ErrorOccurred;

        private WebCameraControl webCam;

        private ComboBox cmbWebCamList;
        private Button btnPhotoCapture;
        private Button btnStartCamera;
        private Button btnStopCamera;
        private Image imgCaptured;
        /// <summary>
        /// Null until StartCamera starts a camera; every capture then saves to this same path.
        /// </summary>
        private string capturePath;

        static PhotoCapturer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PhotoCapturer), new FrameworkPropertyMetadata(typeof(PhotoCapturer)));
        }

        public PhotoCapturer()
        {

        }

        void PhotoCapturer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Handlers come off the old parts first, because a reapplied template brings new
            // buttons and a new list, and the old ones must not keep calling in.
            if (btnStartCamera != null)
            { btnStartCamera.Click -= btnStartCamera_Click; }
            if (btnStopCamera != null)
            { btnStopCamera.Click -= btnStopCamera_Click; }
            if (btnPhotoCapture != null)
            { btnPhotoCapture.Click -= btnPhotoCapture_Click; }
            if (cmbWebCamList != null)
            { cmbWebCamList.SelectionChanged -= cmbWebCamList_SelectionChanged; }
            
            btnStartCamera = GetTemplateChild("btnStartCamera") as Button;

            if (btnStartCamera != null)
            { btnStartCamera.Click += btnStartCamera_Click; }

            btnStopCamera = GetTemplateChild("btnStopCamera") as Button;

            if (btnStopCamera != null)
            { btnStopCamera.Click += btnStopCamera_Click; }

            btnPhotoCapture = GetTemplateChild("btnPhotoCapture") as Button;

            if (btnPhotoCapture != null)
            { btnPhotoCapture.Click += btnPhotoCapture_Click; }

            cmbWebCamList = GetTemplateChild("cmbWebCamList") as ComboBox;
            if (cmbWebCamList != null)
            { cmbWebCamList.SelectionChanged += cmbWebCamList_SelectionChanged; }

            imgCaptured = GetTemplateChild("imgCaptured") as Image;
            
            webCam = (GetTemplateChild("webcamcontrol") as WebCameraControl);
            
            if (cmbWebCamList != null)
            {
                // Devices with the excluded name are left out, and the first entry is selected so
                // StartCamera has a camera without any user choice.
                List<WebCameraId> cameras = webCam.GetVideoCaptureDevices().ToList();
                cmbWebCamList.ItemsSource = cameras.Where(c=> c.Name != "OBS-Camera");
                if (cameras.Count > 0)
                {
                    cmbWebCamList.SelectedIndex = 0;
                }
            }

            base.OnApplyTemplate();
        }

        void btnStopCamera_Click(object sender, RoutedEventArgs e)
        {
            this.StopCamera();
        }

        void btnPhotoCapture_Click(object sender, RoutedEventArgs e)
        {
            string file = capturePath;

            // A capture that cannot be saved (no camera running, no path) is reported to
            // ErrorOccurred.
            try
            {
                webCam.SaveCurrentImage(file);
            }
            catch (Exception ex)
            {
                if (this.ErrorOccurred != null)
                {
                    this.ErrorOccurred(this, ex);
                }
                return;
            }
            
            if (imgCaptured != null)
            {
                // Loaded whole at once, so the preview holds no lock on the file that the
                // watermark then saves over and the answer moves.
                var preview = new BitmapImage();
                preview.BeginInit();
                preview.CacheOption = BitmapCacheOption.OnLoad;
                // The Uri constructor takes only an absolute path, so the capture path has to be a
                // full file path for the preview to load.
                preview.UriSource = new Uri(file);
                preview.EndInit();
                imgCaptured.Source = preview;

                // The Tag keeps the file path next to its preview.
                imgCaptured.Tag = file;
            }

            if (this.PhotoCaptured != null)
            {
                this.PhotoCaptured(this, new EventArgs());
            }
        }

        void btnStartCamera_Click(object sender, RoutedEventArgs e)
        {
            // The Start button keeps the capture path of the last start.
            this.StartCamera(this.capturePath);
        }

        void cmbWebCamList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
            
        }

        public void StartCamera(string captureToPath)
        {
            if (webCam != null)
            {
                webCam.StopCapture();
                // StopCamera stops capture again; the capture path stays as it was until a camera
                // starts.
                StopCamera();

                // Without a list or a selected camera nothing starts, and capturePath keeps its
                // old value.
                var camera = (cmbWebCamList != null ? cmbWebCamList.SelectedItem : null) as WebCameraId;
                if (camera != null)
                {
                    webCam.StartCapture(camera);
                    // Set only after capture has started, so a start that throws never changes
                    // where the next photo goes.
                    this.capturePath = captureToPath;
                }
            }
        }

        public void StopCamera()
        {
            if (webCam != null)
            {
                webCam.StopCapture();
            }
        }

        public bool IsCapturing
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Stops the camera, clears the preview's source so it holds no image, and drops both
        /// events so no subscriber is held. When a Start button was found, it also detaches the
        /// button and list handlers, and then it clears the part references.
        /// </summary>
        public void Dispose()
        {
            this.StopCamera();
            this.webCam = null;

            if (imgCaptured != null)
            {
                imgCaptured.Source = null;
            }
            imgCaptured = null;

            this.ErrorOccurred = null;
            this.PhotoCaptured = null;

            if (btnStartCamera != null)
            {
                if (btnStartCamera != null)
                { btnStartCamera.Click -= btnStartCamera_Click; }
                if (btnStopCamera != null)
                { btnStopCamera.Click -= btnStopCamera_Click; }
                if (btnPhotoCapture != null)
                { btnPhotoCapture.Click -= btnPhotoCapture_Click; }
                if (cmbWebCamList != null)
                { cmbWebCamList.SelectionChanged -= cmbWebCamList_SelectionChanged; }
            }

            this.btnStartCamera = null;
            this.btnStopCamera = null;
            this.btnPhotoCapture = null;
            this.cmbWebCamList = null;

            this.imgCaptured = null;
        }
    }
}
