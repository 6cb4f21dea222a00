/*
 * Code-behind for a shelled page: it builds its XAML content and exposes the base presenter typed
 * as HistoryPR.
 */
using System.Windows;
using System.Windows.Media.Effects;
using System.Net.Http;
using System.Windows.Media.Animation;
using Synotec.Mobile.Presenters;

namespace Synotec.Win.Pages
{
	public partial class HistoryPage : ShelledPageBase
	{
        public new HistoryPR Presenter { get { return (HistoryPR)base.Presenter; } }

        public HistoryPage()
        {
            InitializeComponent();
        }
    }
}
