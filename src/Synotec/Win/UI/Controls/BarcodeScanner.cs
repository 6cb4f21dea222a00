/*
 * Turns a webcam preview from the control template into a barcode reader. OnApplyTemplate fills
 * the camera list and finds the video surface, and it must have run before StartScanning, which
 * reads both. StartScanning stops any earlier session, builds a reader from the requested formats
 * and lengths, starts a repeating 250 ms timer and then starts capture on the chosen camera. Each
 * tick moves to the UI thread, takes the current frame and tries to decode it; a read barcode goes
 * out through ScanOccurred and an exception through ErrorOccurred.
 */
using Synotec.Common;
using WebEye.Controls.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using ZXing;
using ZXing.Common;

namespace Synotec.Win.UI.Controls
{
    public class BarcodeScanner : Control, IDisposable
    {
        /// <summary>
        /// Raised on the UI thread for each tick that decodes a frame, so a barcode held in view
        /// fires again about every 250 ms.
        /// </summary>
        public event EventHandler<Result> ScanOccurred;
        public event EventHandler<Exception> ErrorOccurred;

        private WebCameraControl webCam;

        /// <summary>
        /// Replaced on every StartScanning; while it is null, ScanBarcode does nothing.
        /// </summary>
        private MultiFormatReader reader;
        
        private ComboBox cmbWebCamList;
        /// <summary>
        /// A System.Timers.Timer ticks on a pool thread, which is why its handler goes through the
        /// Dispatcher before touching the camera.
        /// </summary>
        private System.Timers.Timer tmrDebounce;

        private bool isScanning;
        private bool isDisposed;

        static BarcodeScanner()
        {
            // Makes WPF use the default style keyed to this type, whose template supplies the
            // named parts read in OnApplyTemplate.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BarcodeScanner), new FrameworkPropertyMetadata(typeof(BarcodeScanner)));
        }

        public BarcodeScanner()
        {
            this.SizeChanged -= BarcodeScanner_SizeChanged;
            this.SizeChanged += BarcodeScanner_SizeChanged;
        }

        void BarcodeScanner_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The old list is unhooked first, because a reapplied template brings a new ComboBox
            // and the old one must not keep calling in.
            if (cmbWebCamList != null)
            { cmbWebCamList.SelectionChanged -= cmbWebCamList_SelectionChanged; }
            
            cmbWebCamList = GetTemplateChild("cmbWebCamList") as ComboBox;
            if (cmbWebCamList != null)
            { cmbWebCamList.SelectionChanged += cmbWebCamList_SelectionChanged; }

            webCam = (GetTemplateChild("webcamcontrol") as WebCameraControl);

            if (cmbWebCamList != null)
            {
                // Devices with the excluded name are left out of the list, and the first entry is
                // selected so StartScanning has a camera without any user choice.
                List<WebCameraId> cameras = webCam.GetVideoCaptureDevices().ToList();
                cmbWebCamList.ItemsSource = cameras.Where(c => c.Name != "OBS-Camera");
                if (cameras.Count > 0)
                {
                    cmbWebCamList.SelectedIndex = 0;
                }
            }

            base.OnApplyTemplate();
        }

        void cmbWebCamList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        public void StartScanning(List<BarcodeFormat> supportedFormats, int[] allowedLengths)
        {
            if (webCam != null && !ExecutionChecker.IsAborting)
            {
                // Stopping first makes a second call replace the running session instead of
                // running two captures.
                webCam.StopCapture();
                StopScanning();

                var camera = cmbWebCamList.SelectedItem as WebCameraId;
                if (camera != null)
                {
                    this.reader = BitmapLuminanceSource.CreateReader(supportedFormats, allowedLengths);


                    // AutoReset keeps its default, so the timer repeats every 250 ms, which means
                    // at most four frame reads a second.
                    this.tmrDebounce = new System.Timers.Timer(250);
                    this.tmrDebounce.Elapsed -= tmrDebounce_Elapsed;
                    this.tmrDebounce.Elapsed += tmrDebounce_Elapsed;

                    this.tmrDebounce.Enabled = true;

                    webCam.StartCapture(camera);
                }
            }
        }

        public void StopScanning()
        {
            if (this.tmrDebounce != null)
            {
                this.tmrDebounce.Enabled = false;
            }

            if (webCam != null)
            {
                webCam.StopCapture();
            }
        }

        private void tmrDebounce_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (ExecutionChecker.IsAborting) return;

            // Invoke blocks the timer thread until the frame has been handled on the UI thread.
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (webCam != null && webCam.IsCapturing)
                {
                    // A frame that fails to read or decode is reported to ErrorOccurred.
                    try
                    {
                        ScanBarcode();
                    }
                    catch (Exception ex)
                    {
                        if (this.ErrorOccurred != null)
                        {
                            this.ErrorOccurred(this, ex);
                        }
                    }
                }
            }));
        }

        private void ScanBarcode()
        {
            if (webCam != null && reader != null)
            {
                if (webCam.IsCapturing)
                {
                    using (System.Drawing.Bitmap capImg = webCam.GetCurrentImage())
                    {
                        if (capImg != null)
                        {
                            // HybridBinarizer turns the frame's luminance into black and white for
                            // the reader, and decodeWithState keeps the formats the reader was set
                            // up with instead of resetting them.
                            var source = new BitmapLuminanceSource(capImg);

                            // decodeWithState returns null when this frame holds no readable barcode.
                            var result = reader.decodeWithState(new BinaryBitmap(new HybridBinarizer(source)));

                            if (result != null)
                            {
                                // BeginInvoke queues the event behind the current Invoke, so
                                // handlers run after this tick's work returns.
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    if (this.ScanOccurred != null)
                                    {
                                        this.ScanOccurred(this, result);
                                    }
                                }));
                            }
                        }
                    }
                }
                else
                {
                    this.tmrDebounce.Enabled = false;
                }
            }
        }
        
        /// <summary>
        /// Stops capture first, then clears both events so no subscriber is held by this control,
        /// and detaches the list and timer handlers.
        /// </summary>
        public void Dispose()
        {
            this.StopScanning();
            this.webCam = null;
            
            this.ErrorOccurred = null;
            this.ScanOccurred = null;

            if (cmbWebCamList != null)
            { cmbWebCamList.SelectionChanged -= cmbWebCamList_SelectionChanged; }

            this.cmbWebCamList = null;

            if (this.tmrDebounce != null)
            {
                this.tmrDebounce.Elapsed -= tmrDebounce_Elapsed;
                this.tmrDebounce = null;
            }

            this.reader = null;
        }
    }    
}
