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
        /// The as-cast yields null when the navigation parameter is of another type.
        /// </summary>
        public Mobile.Presenters.ImageDisplayPR Presenter {
            get {
                return this.PageNavigator.NavigationParameter as Mobile.Presenters.ImageDisplayPR;
            }
        }
    }
}
