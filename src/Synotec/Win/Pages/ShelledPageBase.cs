using System.Windows;
using System.Windows.Threading;

using Synotec.Win.UI;
using Synotec.Mobile;
using Synotec.Win.UI.Controls;
using Synotec.Mobile.Presenters;

namespace Synotec.Win.Pages
{
    /// <summary>
    /// Base for pages hosted in the shell. Every virtual hook here is empty by default, so a
    /// subclass only overrides the hooks it needs.
    /// </summary>
    public abstract class ShelledPageBase : System.Windows.Controls.Page
    {
        protected System.Windows.Controls.Button _backBtn;
        protected System.Windows.Controls.Button _titleLeft0, _titleRight0, _titleRight1;

        protected bool _pageIsLoaded;

        /// <summary>
        /// Only subclasses can assign this.
        /// </summary>
        public IPagePresenter IPresenter
        {
            get;
            protected set;
        }

        protected virtual void AttachPage() { }
        public virtual void DetachPage() { }

        protected virtual void OnPageLoaded(object sender, RoutedEventArgs e) { }
        public virtual void PageWillAppear() { }
        protected virtual void ToggleScrollbar() { }

        protected void SetBranding()
        {
        }
    }
}
