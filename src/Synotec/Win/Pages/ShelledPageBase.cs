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
        /// Nav bar layout the page asks for: button index → offset (Move_R), the buttons moved to
        /// the left (Move_L) and each button's scale, -1 hiding it (Scale: back, left, right 0,
        /// right 1).
        /// </summary>
        protected readonly System.Collections.Generic.Dictionary<int, int> _rightOffsets = new System.Collections.Generic.Dictionary<int, int>();
        protected readonly System.Collections.Generic.List<int> _leftMoves = new System.Collections.Generic.List<int>();
        protected int[] _navScales = new int[0];

        protected void Move_R(int index, int offset)
        {
            _rightOffsets[index] = offset;
        }

        protected void Move_L(int index)
        {
            if (!_leftMoves.Contains(index))
                _leftMoves.Add(index);
        }

        protected void Scale(params int[] scales)
        {
            _navScales = scales ?? new int[0];
        }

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
