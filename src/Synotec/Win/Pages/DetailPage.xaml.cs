using Synotec.Mobile.Presenters;
using Synotec.Mobile.UI;
using System.Windows.Controls;

namespace Synotec.Win.Pages
{
    public partial class DetailPage : ScreenPageBase
    {
        /// <summary>
        /// Casts the base presenter, so attaching any presenter other than a DetailPR throws
        /// InvalidCastException.
        /// </summary>
        public new DetailPR Presenter => (DetailPR)base.Presenter;

        public DetailPage()
        {
            InitializeComponent();
        }

        protected override void AttachPage()
        {
            base.AttachPage();
            Presenter.OnScreenLayoutChanged += DisplayLayouts;
        }

        /// <summary>
        /// Each change appends only the layout's newest line, and lines already shown stay in
        /// place.
        /// </summary>
        void DisplayLayouts(VDynamicLayout<VDetailLine> details)
        {
            Lines.Children.Add(details.LastItemOrDefault);
        }

        public override void DetachPage()
        {
            base.DetachPage();
            Presenter.OnScreenLayoutChanged -= DisplayLayouts;
        }
    }
}
