/*
 * Code-behind for a shelled page: it builds its XAML content and exposes the base presenter typed
 * as SavedEntriesPR, adding no handlers.
 */
using System.Windows;
using System.Windows.Media.Effects;
using System.Net.Http;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using Synotec.Mobile.Presenters;

namespace Synotec.Win.Pages
{
	public partial class SavedEntriesPage : ShelledPageBase
	{
        public new SavedEntriesPR Presenter { get { return (SavedEntriesPR)base.Presenter; } }

        public SavedEntriesPage()
        {
            InitializeComponent();
        }

    }
}
