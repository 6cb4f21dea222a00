using System.Windows;
using System.Windows.Controls;

using Synotec.Win.UI.Controls;

namespace Synotec.Win.Pages {
    /// <summary>
    /// Interaction logic for ImageDisplayPage.xaml
    /// </summary>
    public partial class ImageDisplayPage : ShelledPageBase {
        
        public ImageDisplayPage() {
            this.InitializeComponent();
        }

        /// <summary>
        /// The as-cast yields null when the page's presenter is of another type.
        /// </summary>
        public new Mobile.Presenters.ImageDisplayPR Presenter {
            get {
                return base.Presenter as Mobile.Presenters.ImageDisplayPR;
            }
        }
    }
}
