using System;
using System.Collections.Generic;
using System.Linq;
using Synotec.Win.UI.Views;

namespace Synotec.Win.UI
{
    /// <summary>
    /// The shell's named views, each under its name, children included.
    /// </summary>
    public class UIBuilder
    {
        private readonly Dictionary<string, IUIView> _views = new Dictionary<string, IUIView>();
        private readonly List<IUIView> _roots = new List<IUIView>();

        public Dictionary<string, IUIView> Views
        {
            get { return _views; }
        }

        /// <summary>
        /// Registers the view and, under their own names, all views below it.
        /// </summary>
        public IUIView Add(IUIView view)
        {
            _roots.Add(view);
            Register(view);
            return view;
        }

        private void Register(IUIView view)
        {
            _views[view.Name] = view;
            foreach (var child in view.Children)
            {
                Register(child);
            }
        }

        /// <summary>
        /// Every registered view, and every view below it, that matches the predicate.
        /// </summary>
        public IEnumerable<IUIView> GetViewWithChildrenIf(Func<IUIView, bool> predicate)
        {
            return _roots.SelectMany(Flatten).Where(predicate);
        }

        private static IEnumerable<IUIView> Flatten(IUIView view)
        {
            yield return view;
            foreach (var child in view.Children.SelectMany(Flatten))
            {
                yield return child;
            }
        }
    }
}
