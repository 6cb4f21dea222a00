/*
 * A WPF button, derived from IconButton, that adds six dependency properties describing a badge:
 * its visibility, background and foreground brushes, text, font weight and font style. The static
 * constructor registers each property with a default value and no change callback. It also
 * overrides the default style key, so the control looks up its own style. The instance properties
 * only forward to GetValue and SetValue, so a value set in code, a style or a binding all end up
 * in the same dependency property store.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Synotec.Win.UI.Controls
{
	public class BadgeButton : IconButton
	{
		public static readonly DependencyProperty BadgeVisibilityProperty;

		public static readonly DependencyProperty BadgeBackgroundProperty;

		public static readonly DependencyProperty BadgeForegroundProperty;

		public static readonly DependencyProperty BadgeTextProperty;

		public static readonly DependencyProperty BadgeFontWeightProperty;

		public static readonly DependencyProperty BadgeFontStyleProperty;

		static BadgeButton()
		{
			// The badge is collapsed by default, so it takes no layout space until BadgeVisibility
			// is changed.
			BadgeVisibilityProperty = DependencyProperty.Register(nameof(BadgeVisibility), typeof(Visibility), typeof(BadgeButton), new FrameworkPropertyMetadata((object)Visibility.Collapsed, (PropertyChangedCallback)null));
			// BrushConverter parses the hex colour string once here, and the resulting brush
			// becomes the shared default for every instance.
			BadgeBackgroundProperty = DependencyProperty.Register(nameof(BadgeBackground), typeof(Brush), typeof(BadgeButton), new FrameworkPropertyMetadata((object)new BrushConverter().ConvertFrom((object)"#FFE04F5F"), (PropertyChangedCallback)null));
			BadgeForegroundProperty = DependencyProperty.Register(nameof(BadgeForeground), typeof(Brush), typeof(BadgeButton), new FrameworkPropertyMetadata((object)new BrushConverter().ConvertFrom((object)"#FFFFFF"), (PropertyChangedCallback)null));
			// The text defaults to null and has no change callback.
			BadgeTextProperty = DependencyProperty.Register(nameof(BadgeText), typeof(string), typeof(BadgeButton), new FrameworkPropertyMetadata((object)null));
			BadgeFontWeightProperty = DependencyProperty.Register(nameof(BadgeFontWeight), typeof(FontWeight), typeof(BadgeButton), new FrameworkPropertyMetadata((object)FontWeights.Normal, (PropertyChangedCallback)null));
			BadgeFontStyleProperty = DependencyProperty.Register(nameof(BadgeFontStyle), typeof(FontStyle), typeof(BadgeButton), new FrameworkPropertyMetadata((object)FontStyles.Normal, (PropertyChangedCallback)null));
			// Overriding DefaultStyleKey makes the theme style lookup use BadgeButton's own type
			// as the key, rather than a key inherited from a base class.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(BadgeButton), new FrameworkPropertyMetadata((object)typeof(BadgeButton)));
		}

		public BadgeButton()
		{
		}

		public Visibility BadgeVisibility
		{
			get
			{
				// The unboxing cast cannot fail for a set value, because the registration only
				// accepts Visibility values.
				return (Visibility)this.GetValue(BadgeButton.BadgeVisibilityProperty);
			}
			set
			{
				this.SetValue(BadgeButton.BadgeVisibilityProperty, (object)value);
			}
		}

		public Brush BadgeBackground
		{
			get
			{
				// The "as" cast returns null rather than throwing when no brush is set.
				return this.GetValue(BadgeButton.BadgeBackgroundProperty) as Brush;
			}
			set
			{
				this.SetValue(BadgeButton.BadgeBackgroundProperty, value);
			}
		}

		public Brush BadgeForeground
		{
			get
			{
				return this.GetValue(BadgeButton.BadgeForegroundProperty) as Brush;
			}
			set
			{
				this.SetValue(BadgeButton.BadgeForegroundProperty, value);
			}
		}

		public string BadgeText
		{
			get
			{
				return (string)this.GetValue(BadgeButton.BadgeTextProperty);
			}
			set
			{
				this.SetValue(BadgeButton.BadgeTextProperty, (object)value);
			}
		}

		public FontWeight BadgeFontWeight
		{
			get
			{
				return (FontWeight)this.GetValue(BadgeButton.BadgeFontWeightProperty);
			}
			set
			{
				this.SetValue(BadgeButton.BadgeFontWeightProperty, (object)value);
			}
		}

		public FontStyle BadgeFontStyle
		{
			get
			{
				return (FontStyle)this.GetValue(BadgeButton.BadgeFontStyleProperty);
			}
			set
			{
				this.SetValue(BadgeButton.BadgeFontStyleProperty, (object)value);
			}
		}
	}
}
