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
    }
}
