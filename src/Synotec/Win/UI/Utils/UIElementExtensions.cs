using System;
using System.Windows;
using System.Windows.Threading;

namespace Synotec.Win.UI.Utils
{
    public static class UIElementExtensions
    {
        private static readonly Action EmptyDelegate = delegate { };

        /// <summary>
        /// Lays the element out again and lets the dispatcher render it before returning.
        /// </summary>
        public static void Refresh(this UIElement element)
        {
            element.UpdateLayout();
            element.Dispatcher.Invoke(DispatcherPriority.Render, EmptyDelegate);
        }
    }
}
