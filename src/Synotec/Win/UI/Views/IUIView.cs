using System;
using System.Collections.Generic;

namespace Synotec.Win.UI.Views
{
    /// <summary>
    /// A named part of the shell that the V* wrappers reach through UIBuilder: the native
    /// element, its children, showing and hiding, and a click callback.
    /// </summary>
    public interface IUIView
    {
        string Name { get; }

        object UIView { get; }

        IEnumerable<IUIView> Children { get; }

        /// <summary>
        /// Called with the view when its element is clicked (buttons only).
        /// </summary>
        Action<IUIView> Clicked { get; set; }

        void Show();

        void Hide();
    }
}
