using Synotec.Mobile.Presenters;
using Synotec.Mobile.UI;

namespace Synotec.Win.Pages
{
    public partial class FilterPage : ShelledPageBase
    {
        public new FilterPR Presenter => (FilterPR)base.Presenter;

        public FilterPage()
        {
            InitializeComponent();
            Move_L(1);
            Scale(-1, 1);
        }

        protected override void AttachPage()
        {
            base.AttachPage();
            Presenter.OnFilterLayoutChanged += DisplayFilter;

            // The buttons take the presenter's flags as they stand at attach time.
            ApplyBtn.IsEnabled = Presenter.CanApplyFilter;
            ClearBtn.IsEnabled = Presenter.CanClearFilter;
        }

        /// <summary>
        /// Each layout change appends only the newest filter line to FilterLines.
        /// </summary>
        void DisplayFilter(VDynamicLayout<VFilterLine> filters)
        {
            FilterLines.Children.Add(filters.LastItemOrDefault);
        }
    }
}
