/*
 * A toggle button that stores one icon for the checked state and one for the unchecked state. Both
 * default to null, and the default style picked by the overridden style key chooses between them.
 */
using Synotec.Win.Utils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Synotec.Win.UI.Controls
{
    public class IconCheckBox : ToggleButton
    {
        public static readonly DependencyProperty CheckedIconProperty;
        public ImageSource CheckedIcon { get => (ImageSource)GetValue(CheckedIconProperty); set => SetValue(CheckedIconProperty, value); }
        public static readonly DependencyProperty UncheckedIconProperty;
        public ImageSource UncheckedIcon { get => (ImageSource)GetValue(UncheckedIconProperty); set => SetValue(UncheckedIconProperty, value); }
        static IconCheckBox()
        {
            CheckedIconProperty = DependencyProperty.Register("CheckedIcon", typeof(ImageSource), typeof(IconCheckBox),
                new FrameworkPropertyMetadata((PropertyChangedCallback)null));
            UncheckedIconProperty = DependencyProperty.Register("UncheckedIcon", typeof(ImageSource), typeof(IconCheckBox),
                new FrameworkPropertyMetadata((PropertyChangedCallback)null));

            // Without this override the control would take the ToggleButton style, which ignores
            // both icons.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IconCheckBox), new FrameworkPropertyMetadata(typeof(IconCheckBox)));
        }
    }
}
