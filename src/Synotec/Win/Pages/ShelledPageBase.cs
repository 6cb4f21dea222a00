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
        /// Only subclasses can assign this; it is the same presenter as Presenter.
        /// </summary>
        public IPagePresenter IPresenter
        {
            get { return Presenter; }
            protected set { Presenter = value; }
        }

        /// <summary>
        /// The presenter of this page (pages cast it to their own presenter type). Set through
        /// AttachPresenter when navigation shows the page.
        /// </summary>
        public IPagePresenter Presenter
        {
            get;
            private set;
        }

        /// <summary>
        /// The one way a page gets its presenter: the presenter's V-page is attached to this page
        /// (its elements joined to the page's named elements), then the page's own AttachPage runs.
        /// </summary>
        public void AttachPresenter(IPagePresenter presenter)
        {
            Presenter = presenter;
            presenter.VPage?.Attach(this);
            AttachPage();
            if (!_pageIsLoaded)
            {
                Loaded += (s, e) =>
                {
                    _pageIsLoaded = true;
                    OnPageLoaded(s, e);
                };
            }
        }

        /// <summary>
        /// Nav bar layout the page asks for: a button's offset (Move_R), a button moved to the left
        /// (Move_L), each button's scale (Scale). The shell lays its nav bar out from the page's V
        /// nav bar (ShellWindow.ShowNavBar), so these change nothing.
        /// </summary>
        protected void Move_R(int index, int offset) { }

        protected void Move_L(int index) { }

        protected void Scale(params int[] scales) { }

        protected Thickness GetThickness(double uniform)
        {
            return new Thickness(uniform);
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
