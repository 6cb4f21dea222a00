/*
 * The constructor hooks the routed ScrollViewer.ScrollChangedEvent on the list itself. It then
 * re-raises that event from the list, so listeners never reach into the template for the scroll
 * viewer. The two dependency properties only hold the Label and Image that the type's default
 * style places.
 */
using System.Windows;
using System.Windows.Controls;

namespace Synotec.Win.UI.Controls
{
    /// <summary>
    /// Read-only list behind VListView. It passes on its scroll viewer's ScrollChanged, and its
    /// default style shows EmptyIcon and EmptyLabel while the list has no items.
    /// </summary>
    public class NotEditableListView : ListView
    {
        public event ScrollChangedEventHandler ScrollChanged;

        public static readonly DependencyProperty EmptyLabelProperty =
            DependencyProperty.Register("EmptyLabel", typeof(Label), typeof(NotEditableListView), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty EmptyIconProperty =
            DependencyProperty.Register("EmptyIcon", typeof(Image), typeof(NotEditableListView), new FrameworkPropertyMetadata(null));

        static NotEditableListView()
        {
            // Keys the default style to this type, so its own template is used rather than the
            // plain ListView one.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NotEditableListView), new FrameworkPropertyMetadata(typeof(NotEditableListView)));
        }

        public NotEditableListView()
        {
            // The event bubbles, so any scroll viewer inside the list, including one in an item
            // template, ends up here.
            AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(OnScrollViewerScrollChanged));
        }

        public Label EmptyLabel
        {
            get { return (Label)GetValue(EmptyLabelProperty); }
            set { SetValue(EmptyLabelProperty, value); }
        }

        public Image EmptyIcon
        {
            get { return (Image)GetValue(EmptyIconProperty); }
            set { SetValue(EmptyIconProperty, value); }
        }

        private void OnScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (ScrollChanged != null)
            {
                // The sender becomes the list, not the scroll viewer; the args pass on unchanged.
                ScrollChanged(this, e);
            }
        }
    }
}
