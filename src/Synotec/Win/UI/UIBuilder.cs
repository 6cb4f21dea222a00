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

        public Dictionary<string, IUIView> Views
        {
            get { return _views; }
        }

        /// <summary>
        /// Registers the view and, under their own names, all views below it.
        /// </summary>
        public void Add(IUIView view)
        {
            _views[view.Name] = view;
            foreach (var child in view.Children)
            {
                Add(child);
            }
        }

        /// <summary>
        /// Every registered view (those below the added ones included) that matches the predicate.
        /// </summary>
        public IEnumerable<IUIView> GetViewWithChildrenIf(Func<IUIView, bool> predicate)
        {
            return _views.Values.Where(predicate);
        }
    }
}
