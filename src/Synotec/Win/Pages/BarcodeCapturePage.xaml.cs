using System.Windows;
using System.Windows.Media.Effects;
using System.Net.Http;
using System.Windows.Media.Animation;
using Synotec.Mobile.Presenters;

namespace Synotec.Win.Pages
{
	public partial class BarcodeCapturePage : ShelledPageBase
	{
        public BarcodeCapturePR Presenter { get { return (BarcodeCapturePR)this.PagePresenter; } }
    

       
        /// <summary>
        /// Hides the scanner's own title and sends scans straight to the presenter.
        /// </summary>
        protected override void AttachPage()
        {
            this.Scanner.PageTitle.Visibility = Visibility.Collapsed;

            this.Scanner.BarcodeScanned += this.Presenter.DidScanBarcode;
        }

        /// <summary>
        /// Removes the same delegate added in AttachPage, so a detached page stops forwarding
        /// scans.
        /// </summary>
        public override void DetachPage()
        {
            this.Scanner.BarcodeScanned -= this.Presenter.DidScanBarcode;

            base.DetachPage();
        }
    }
}
