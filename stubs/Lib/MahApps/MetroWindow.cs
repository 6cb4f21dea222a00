// Stand-in for MahApps.Metro (not served by any registry here): the window, flyout and dialog members
// that the program calls, on plain WPF types. The window shows its flyouts over its content, each at its edge
// while open. Not MahApps' own code.
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    /// <summary>Stand-in for MahApps.Metro's MetroWindow: a Window with a title brush and a flyouts host.</summary>
    public class MetroWindow : Window
    {
        private static readonly ControlTemplate WindowTemplate = BuildTemplate();

        public MetroWindow()
        {
            Template = WindowTemplate;
        }

        /// <summary>The window's content with the flyouts host laid over it.</summary>
        private static ControlTemplate BuildTemplate()
        {
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            var grid = new FrameworkElementFactory(typeof(Grid));
            var adorner = new FrameworkElementFactory(typeof(System.Windows.Documents.AdornerDecorator));
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            adorner.AppendChild(content);
            grid.AppendChild(adorner);
            var flyouts = new FrameworkElementFactory(typeof(ContentPresenter));
            flyouts.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(FlyoutsProperty));
            grid.AppendChild(flyouts);
            border.AppendChild(grid);

            var template = new ControlTemplate(typeof(MetroWindow)) { VisualTree = border };
            template.Seal();
            return template;
        }

        /// <summary>The flyouts host is a logical child, so names inside the flyouts are found from them.</summary>
        protected override IEnumerator LogicalChildren
        {
            get
            {
                var children = new List<object>();
                var baseChildren = base.LogicalChildren;
                while (baseChildren != null && baseChildren.MoveNext())
                    children.Add(baseChildren.Current);
                if (Flyouts != null)
                    children.Add(Flyouts);
                return children.GetEnumerator();
            }
        }

        private static void OnFlyoutsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = (MetroWindow)d;
            if (e.OldValue != null)
                window.RemoveLogicalChild(e.OldValue);
            if (e.NewValue != null)
                window.AddLogicalChild(e.NewValue);
        }

        public static readonly DependencyProperty WindowTitleBrushProperty =
            DependencyProperty.Register(nameof(WindowTitleBrush), typeof(Brush), typeof(MetroWindow),
                new PropertyMetadata(null, (d, e) => ((MetroWindow)d).Background = (Brush)e.NewValue));

        public static readonly DependencyProperty FlyoutsProperty =
            DependencyProperty.Register(nameof(Flyouts), typeof(FlyoutsControl), typeof(MetroWindow), new PropertyMetadata(null, OnFlyoutsChanged));

        public Brush WindowTitleBrush
        {
            get { return (Brush)GetValue(WindowTitleBrushProperty); }
            set { SetValue(WindowTitleBrushProperty, value); }
        }

        public FlyoutsControl Flyouts
        {
            get { return (FlyoutsControl)GetValue(FlyoutsProperty); }
            set { SetValue(FlyoutsProperty, value); }
        }
    }

    /// <summary>Stand-in for MahApps.Metro's FlyoutsControl: holds the window's flyouts, laid over one another.</summary>
    public class FlyoutsControl : ItemsControl
    {
        private static readonly ItemsPanelTemplate OverlayPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(Grid)));

        public FlyoutsControl()
        {
            ItemsPanel = OverlayPanel;
        }
    }

    /// <summary>Stand-in for MahApps.Metro's Position: the window edge a flyout slides from.</summary>
    public enum Position
    {
        Left,
        Right,
        Top,
        Bottom
    }

    /// <summary>Stand-in for MahApps.Metro's Flyout: content shown while IsOpen, at an edge of the window.</summary>
    public class Flyout : ContentControl
    {
        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(Flyout),
                new PropertyMetadata(false, (d, e) => ((Flyout)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed));

        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register(nameof(Position), typeof(Position), typeof(Flyout),
                new PropertyMetadata(Position.Left, (d, e) => ((Flyout)d).PlaceAt((Position)e.NewValue)));

        private static readonly ControlTemplate FlyoutTemplate = BuildTemplate();

        public Flyout()
        {
            Visibility = Visibility.Collapsed;
            Template = FlyoutTemplate;
            Background = new SolidColorBrush(Color.FromRgb(0x25, 0x25, 0x25));
            Foreground = Brushes.White;
            PlaceAt(Position.Left);
        }

        /// <summary>The content on the flyout's background.</summary>
        private static ControlTemplate BuildTemplate()
        {
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.PaddingProperty, new TemplateBindingExtension(PaddingProperty));
            border.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            var template = new ControlTemplate(typeof(Flyout)) { VisualTree = border };
            template.Seal();
            return template;
        }

        /// <summary>Lies along the given edge of the window, across its whole width or height.</summary>
        private void PlaceAt(Position position)
        {
            HorizontalAlignment = position == Position.Left ? HorizontalAlignment.Left
                : position == Position.Right ? HorizontalAlignment.Right : HorizontalAlignment.Stretch;
            VerticalAlignment = position == Position.Top ? VerticalAlignment.Top
                : position == Position.Bottom ? VerticalAlignment.Bottom : VerticalAlignment.Stretch;
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public Position Position
        {
            get { return (Position)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }
    }
}
