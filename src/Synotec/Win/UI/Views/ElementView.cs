/*
 * Wraps one FrameworkElement under a name, with a fixed list of child views. For a button, the
 * constructor hooks Click once. The handler reads Clicked only when a click comes, so a callback
 * set later still gets the click, and a null one ignores it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Synotec.Win.UI.Views
{
    /// <summary>
    /// IUIView over a WPF element: Show and Hide set its Visibility, and a button's clicks go
    /// to Clicked.
    /// </summary>
    public class ElementView : IUIView
    {
        private readonly FrameworkElement _element;
        private readonly List<IUIView> _children;

        public ElementView(string name, FrameworkElement element, params IUIView[] children)
        {
            Name = name;
            _element = element;
            // A null array passed explicitly gives no children. The array is copied, so later
            // edits to it do not show here.
            _children = new List<IUIView>(children ?? new IUIView[0]);

            ButtonBase button = element as ButtonBase;
            if (button != null)
            {
                button.Click += (s, e) => Clicked?.Invoke(this);
            }
        }

        public string Name { get; private set; }

        public object UIView
        {
            get { return _element; }
        }

        public IEnumerable<IUIView> Children
        {
            get { return _children; }
        }

        public Action<IUIView> Clicked { get; set; }

        public virtual void Show()
        {
            _element.Visibility = Visibility.Visible;
        }

        public virtual void Hide()
        {
            // Collapsed, not Hidden, so the element also gives up its layout space.
            _element.Visibility = Visibility.Collapsed;
        }
    }
}
