using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Synotec.Win
{
    /// <summary>
    /// Finds named elements inside a control.
    /// </summary>
    public static class ViewHelpers
    {
        /// <summary>
        /// The root itself when it is a T named name; else the T of that name in the root's
        /// template or, failing that, below it in the visual tree.
        /// </summary>
        public static T GetFirstLevelControl<T>(Control root, string name) where T : FrameworkElement
        {
            if (root == null)
                return null;

            T self = root as T;
            if (self != null && self.Name == name)
                return self;

            root.ApplyTemplate();
            T inTemplate = root.Template != null ? root.Template.FindName(name, root) as T : null;
            return inTemplate ?? root.FindChild<T>(name);
        }

        /// <summary>
        /// Depth-first search of the visual tree below parent for a T of that name.
        /// </summary>
        public static T FindChild<T>(this DependencyObject parent, string name) where T : FrameworkElement
        {
            if (parent == null)
                return null;

            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T typed = child as T;
                if (typed != null && typed.Name == name)
                    return typed;

                T found = child.FindChild<T>(name);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
