using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Synotec.Win.UI.Views
{
    public static class LifecycleHelpers
    {
        private static readonly HashSet<Control> KeptAlive = new HashSet<Control>();

        /// <summary>
        /// Holds a strong reference to the control while it is visible, so handlers hung on it
        /// live as long as it is on screen; the reference is dropped once it is hidden.
        /// </summary>
        public static void KeepAliveWhileVisible(Control control)
        {
            if (control.IsVisible)
                KeptAlive.Add(control);

            control.IsVisibleChanged -= Control_IsVisibleChanged;
            control.IsVisibleChanged += Control_IsVisibleChanged;
        }

        private static void Control_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Control control = (Control)sender;
            if ((bool)e.NewValue)
                KeptAlive.Add(control);
            else
                KeptAlive.Remove(control);
        }
    }
}
