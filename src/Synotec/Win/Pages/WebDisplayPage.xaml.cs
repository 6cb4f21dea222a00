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
        public WebDisplayPR Presenter { get { return (WebDisplayPR)this.PagePresenter; } }

       
        protected override void AttachPage()
        {
       
        }

    }
}
