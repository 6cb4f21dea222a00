using Synotec.Mobile.Presenters;
using System.Windows;
using System.Windows.Controls;

namespace Synotec.Win.Pages
{
    public partial class ListingPage: ScreenPageBase
    {
        /// <summary>
        /// Casting throws if the attached presenter is not a ListingPR.
        /// </summary>
        public new ListingPR Presenter => (ListingPR)base.Presenter;

        public ListingPage()
        {
            InitializeComponent();
            Move_R(1, 20);
            Move_L(1);
            Scale(-1, 1, 1, 1);
        }

        /// <summary>
        /// A label wires no tap of its own: a click on the count below the list is its tap
        /// ("tap for more").
        /// </summary>
        private void MoreInfo_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Presenter.Page.MoreInfo.FireTapped();
        }
    }
}
