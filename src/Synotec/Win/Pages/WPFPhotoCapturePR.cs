using System;
using Synotec.Mobile.Abstraction;
using Synotec.Mobile.Presenters;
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

        protected override void InitialiseModel(object[] parameters)
        {
            
        }

        protected override void InitialisePage()
        {
            
        }

        /// <summary>
        /// Hands the capture path to the subscriber, if any, then leaves the page. Navigation back
        /// happens even when nobody subscribed.
        /// </summary>
        public void CaptureOccurred()
        {
            // Passes the path as the result, not image data, so the file must exist before this
            // call.
            if (OnCapture != null) OnCapture(this.PageContext, capturePath);

            Navigator.GoBack();
        }
    }
}
