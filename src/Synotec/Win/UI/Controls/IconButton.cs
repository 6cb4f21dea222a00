/*
 * Declares a button with dependency properties for an icon (source, orientation, dimension,
 * visibility and tint), a corner radius and a size, plus the size enum that property uses. No
 * property has a change callback: the class only stores values, and the default style found
 * through the overridden style key reads them.
 */
using Synotec.Win.Utils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Synotec.Win.UI.Controls
{
    /// <summary>
    /// Button sizes, in the order of the V layer's VSize so that one casts to the other.
    /// </summary>
    public enum WindowsSize
    {
        /// <summary>
        /// Values run 0 to 3 in declaration order, so reordering or inserting a member changes what
        /// an integer cast yields.
        /// </summary>
        Medium,
        Small,
        Large,
        NavBar
    }

    public class IconButton : Button
    {
        public static readonly DependencyProperty IconSourceProperty;
        /// <summary>
        /// With no default given, it is null.
        /// </summary>
        public ImageSource IconSource { get => (ImageSource)GetValue(IconSourceProperty); set => SetValue(IconSourceProperty, value); }
        public static readonly DependencyProperty IconOrientationProperty;
        /// <summary>
        /// With no default given, value-type properties take their type's default: Horizontal here,
        /// 0.0 for IconDimension, Visible for IconVisibility and all-zero corners for CornerRadius.
        /// </summary>
        public Orientation IconOrientation { get => (Orientation)GetValue(IconOrientationProperty); set => SetValue(IconOrientationProperty, value); }
        public static readonly DependencyProperty IconDimensionProperty;
        public double IconDimension { get => (double)GetValue(IconDimensionProperty); set => SetValue(IconDimensionProperty, value); }
        public static readonly DependencyProperty IconVisibilityProperty;
        public Visibility IconVisibility { get => (Visibility)GetValue(IconVisibilityProperty); set => SetValue(IconVisibilityProperty, value); }
        public static readonly DependencyProperty CornerRadiusProperty;
        public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public static readonly DependencyProperty SizeProperty;
        public WindowsSize Size { get => (WindowsSize)GetValue(SizeProperty); set => SetValue(SizeProperty, value); }
        public static readonly DependencyProperty IconTintProperty;
        public Brush IconTint { get => (Brush)GetValue(IconTintProperty); set => SetValue(IconTintProperty, value); }
        static IconButton()
        {
            IconSourceProperty = DependencyProperty.Register("IconSource", typeof(ImageSource), typeof(IconButton),
                new FrameworkPropertyMetadata((PropertyChangedCallback)null));
            IconOrientationProperty = DependencyProperty.Register("IconOrientation", typeof(Orientation), typeof(IconButton),
                new FrameworkPropertyMetadata((PropertyChangedCallback)null));
            IconDimensionProperty = DependencyProperty.Register("IconDimension", typeof(double), typeof(IconButton),
                new FrameworkPropertyMetadata((PropertyChangedCallback)null));
            IconVisibilityProperty = DependencyProperty.Register("IconVisibility", typeof(Visibility), typeof(IconButton),
                new FrameworkPropertyMetadata((PropertyChangedCallback)null));
            CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(IconButton),
                new FrameworkPropertyMetadata((PropertyChangedCallback)null));
            // The default style sets the text size from it; Medium by default.
            SizeProperty = DependencyProperty.Register("Size", typeof(WindowsSize), typeof(IconButton),
                new FrameworkPropertyMetadata(WindowsSize.Medium));
            // Null leaves the icon in its own colours; the default style masks the icon with it.
            IconTintProperty = DependencyProperty.Register("IconTint", typeof(Brush), typeof(IconButton),
                new FrameworkPropertyMetadata((PropertyChangedCallback)null));

            // Makes the theme style keyed by this type the default look instead of the plain
            // Button style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IconButton), new FrameworkPropertyMetadata(typeof(IconButton)));
        }
    }
}
