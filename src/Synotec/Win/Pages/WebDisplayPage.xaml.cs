using System.Windows;
using System.Windows.Media.Effects;
using System.Net.Http;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using Synotec.Win.UI.Controls;
using Synotec.Mobile.Presenters;

namespace Synotec.Win.Pages
{
	public partial class WebDisplayPage : ShelledPageBase
	{
        /// <summary>
        /// Typed view of the shared presenter; the cast throws if another presenter type is
        /// attached.
        /// </summary>
        public new WebDisplayPR Presenter { get { return (WebDisplayPR)base.Presenter; } }

        public WebDisplayPage()
        {
            InitializeComponent();
        }
       
        /// <summary>
        /// The web view loads the presenter's address; the window regaining focus tells the
        /// presenter (busy popup again while loading).
        /// </summary>
        protected override void AttachPage()
        {
            base.AttachPage();
            // Pushed again now the V-page's web view is joined to this page's WebView.
            if (Presenter.WebAddress != null)
                Presenter.WebAddress = Presenter.WebAddress;
            if (Application.Current?.MainWindow != null)
                Application.Current.MainWindow.Activated += OnWindowActivated;
        }

        public override void DetachPage()
        {
            base.DetachPage();
            if (Application.Current?.MainWindow != null)
                Application.Current.MainWindow.Activated -= OnWindowActivated;
        }

        void OnWindowActivated(object sender, System.EventArgs e)
        {
            Presenter.OnFocused();
        }

    }
}
