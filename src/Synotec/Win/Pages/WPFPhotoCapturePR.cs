using System;
using System.Globalization;
using System.IO;
using Synotec.Mobile;
using Synotec.Mobile.Abstraction;
using Synotec.Mobile.Presenters;
using Synotec.Mobile.Presenters.FormWidgets;
using Synotec.Win.Utils;

namespace Synotec.Win.Pages
{
    public class WPFPhotoCaptureVPage : Synotec.Mobile.UI.VPage { }

    public class WPFPhotoCapturePR : PagePresenterBase<object, WPFPhotoCaptureVPage>
    {
        private bool captured;
        private int MaxComp;
        private WinImageWatermarker watermarker;
        private string capturePath;

        public string CaptureToPath { get { return this.capturePath; } set { this.capturePath = value; } }

        public Action<AppView, object> OnCapture { get; set; }

        /// <summary>
        /// parameters[0] is the widget the photo is for (an IBinaryWidgetPR): the captured file's
        /// path is handed to its SetBinaryData. The frame is written to a new file in the temp
        /// folder.
        /// </summary>
        protected override void InitialiseModel(object[] parameters)
        {
            var widget = parameters != null && parameters.Length > 0 ? parameters[0] as IBinaryWidgetPR : null;
            if (widget != null) OnCapture = (view, path) => widget.SetBinaryData((string)path);
            this.capturePath = Path.Combine(Path.GetTempPath(), "capture-" + Guid.NewGuid().ToString("N") + ".jpg");
            Page = new WPFPhotoCaptureVPage();
        }

        /// <summary>
        /// The device's watermarker (or a new one) writes the time of capture and, when known, the
        /// position into the photo.
        /// </summary>
        protected override void InitialisePage()
        {
            this.watermarker = AppConfig.DeviceInfo?.GetWatermarker() as WinImageWatermarker ?? new WinImageWatermarker();
            this.watermarker.TextFn = () =>
            {
                var pos = AppConfig.Geo?.LastPosition;
                return DateTime.Now.ToString("g", CultureInfo.CurrentCulture)
                    + (pos == null ? "" : string.Format(CultureInfo.InvariantCulture, "  {0:0.000000}, {1:0.000000}", pos.Latitude, pos.Longitude));
            };
        }

        /// <summary>
        /// Leaves the page, then hands the capture path to the subscriber, if any, so a screen the
        /// subscriber opens with it (the sketch over a photo) stays on top. Navigation back
        /// happens even when nobody subscribed.
        /// </summary>
        public void CaptureOccurred()
        {
            // A second frame after the first one was handed back is dropped.
            if (captured) return;
            captured = true;
            this.watermarker.ApplyToFile(capturePath);

            // Passes the path as the result, not image data, so the file must exist before this
            // call.
            AppConfig.Navigation.GoBack();

            if (OnCapture != null) OnCapture(AppView.ExtImageCapture, capturePath);
        }
    }
}
