using Synotec.Mobile.Presenters;

namespace Synotec.Mobile.Abstraction
{
    /// <summary>
    /// This stores the state information about what we display
    /// on a presenter.
    /// </summary>
    public class NavigationAction
    {
        /// <summary>
        /// The Presenter responsible for populating the View.
        /// </summary>
        public IPagePresenter Presenter { get; set; }

        /// <summary>
        /// The App View the Presenter is displayed in.
        /// </summary>
        public AppView AppView { get; set; }

        /// <summary>
        /// Parameters the presenter was shown with.
        /// </summary>
        public object[] Parameters { get; set; }

        /// <summary>
        /// The task page NavigationBase.Stack opened this screen for, if any.
        /// </summary>
        public string PageName { get; set; }

        /// <summary>
        /// An action with no presenter exits without doing anything.
        /// </summary>
        public void Exit()
        {
            if (Presenter != null)
                Presenter.ExitScreen();
        }



    }
}
