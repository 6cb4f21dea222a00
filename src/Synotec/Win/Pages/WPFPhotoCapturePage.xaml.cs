using System;
using System.Windows;
using System.Windows.Media.Effects;
using System.Net.Http;
using System.Windows.Media.Animation;

namespace Synotec.Win.Pages
{
	public partial class WPFPhotoCapturePage : ShelledPageBase
	{
        public new WPFPhotoCapturePR Presenter { get { return (WPFPhotoCapturePR)base.Presenter; } }

        public WPFPhotoCapturePage()
        {
            InitializeComponent();
        }

       
        protected override void AttachPage()
        {
            this.Capturer.PhotoCaptured += capturer_loaded;
        }

        /// <summary>
        /// Once the page is shown (the capturer's parts made, its camera list filled), the first
        /// camera starts, capturing to the presenter's path.
        /// </summary>
        protected override void OnPageLoaded(object sender, RoutedEventArgs e)
        {
            this.Capturer.StartCamera(this.Presenter.CaptureToPath);
        }

        /// <summary>
        /// The capturer has saved the frame to the capture path (its capture button). Saving must
        /// finish before CaptureOccurred, because that hands the path to the caller and navigates
        /// back.
        /// </summary>
        private void capturer_loaded(object sender, EventArgs e)
        {
            this.Capturer.StopCamera();
            this.Presenter.CaptureOccurred();
        }

        /// <summary>
        /// Unhooks the handler so a later capture cannot hand back through a detached page.
        /// </summary>
        public override void DetachPage()
        {
            this.Capturer.PhotoCaptured -= capturer_loaded;

            base.DetachPage();
        }
    }
}
