using System;
using System.Windows;
using System.Windows.Media.Effects;
using System.Net.Http;
using System.Windows.Media.Animation;

namespace Synotec.Win.Pages
{
	public partial class WPFPhotoCapturePage : ShelledPageBase
	{
        public WPFPhotoCapturePR Presenter { get { return (WPFPhotoCapturePR)this.PagePresenter; } }

       
        protected override void AttachPage()
        {
            this.Capturer.OnMediaOpen += capturer_loaded;
        }

        /// <summary>
        /// Saves as soon as the capturer opens its media, with no user action. Saving must finish
        /// before CaptureOccurred, because that hands the path to the caller and navigates back.
        /// </summary>
        private void capturer_loaded(object sender, EventArgs e)
        {
            this.Capturer.SaveTo(this.Presenter.CaptureToPath);
            this.Presenter.CaptureOccurred();
        }

        /// <summary>
        /// Unhooks the handler so a later media open cannot save through a detached page.
        /// </summary>
        public override void DetachPage()
        {
            this.Capturer.OnMediaOpen -= capturer_loaded;

            base.DetachPage();
        }
    }
}
