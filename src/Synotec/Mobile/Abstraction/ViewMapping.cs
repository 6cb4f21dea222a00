using System;

namespace Synotec.Mobile.Abstraction
{
    /// <summary>
    /// A class that will assist
    /// in keeping track of the views and their
    /// associated Presenters.
    /// </summary>
    public class ViewMapping
    {
        /// <summary>
        /// Our ENUM to keep track the view we are displaying.
        /// </summary>
        public AppView AppView { get; set; }
        
        /// <summary>
        /// The Presenter class associated with the AppView.
        /// </summary>
        public Type PresenterType { get; set; }

        /// <summary>
        /// The actual display (Form) object associated with
        /// our AppView.
        /// </summary>
        public Type ViewType { get; set; }

        /// <summary>
        /// The display type to create for this AppView.
        /// </summary>
        public Type ChooseView()
        {
            return ViewType;
        }
    }
}
