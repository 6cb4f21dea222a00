using System.Windows;
using System.Windows.Media.Effects;
using System.Net.Http;
using System.Windows.Media.Animation;
using Synotec.Mobile.Presenters;

namespace Synotec.Win.Pages
{
	public partial class BarcodeCapturePage : ShelledPageBase
	{
        public new BarcodeCapturePR Presenter { get { return (BarcodeCapturePR)base.Presenter; } }

        public BarcodeCapturePage()
        {
            InitializeComponent();
        }
    

       
        /// <summary>
        /// Sends scans straight to the presenter.
        /// </summary>
        protected override void AttachPage()
        {
            this.Presenter.Page.Scanner.ScanOccurred += this.Presenter.HandleResult;
        }

        /// <summary>
        /// Once the page is shown (the scanner's camera parts made), scanning starts.
        /// </summary>
        protected override void OnPageLoaded(object sender, RoutedEventArgs e)
        {
            this.Presenter.OnResume();
        }

        /// <summary>
        /// Removes the same delegate added in AttachPage, so a detached page stops forwarding
        /// scans.
        /// </summary>
        public override void DetachPage()
        {
            this.Presenter.Page.Scanner.ScanOccurred -= this.Presenter.HandleResult;

            base.DetachPage();
        }
    }
}
