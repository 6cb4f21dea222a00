/*
 * Shows a color wheel in a popup and reports the color under the pointer as the user's pick.
 * BuildUI builds the visual tree once, from the constructor: a title strip and an orange panel
 * holding the wheel image and a circular marker, all inside a fixed-size grid that becomes the
 * popup's child. Show opens the popup and stores the current color, which later decides the
 * marker's fill. A press or left-button drag on the wheel raises ColorChanged with the sampled
 * pixel, moves the marker there and closes the popup. A press anywhere else on the grid raises
 * ColorChanged with black and closes it.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using System.Windows.Shapes;
using Synotec.Mobile.UI;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.IO.Compression;

namespace Synotec.Win.UI.Controls
{
	public delegate void ColorChangedEventHandler(object sender, ColorChangedEventArgs e);

	/// <summary>
	/// Carries one picked color, which the picker sets through an object initializer before raising
	/// the event.
	/// </summary>
	public class ColorChangedEventArgs : EventArgs
	{
		private Color color;

		public Color Color
		{
			get { return this.color; }
			set { this.color = value; }
		}
	}

	/// <summary>
	/// Popup that samples colors from a wheel image. The whole UI is built by the constructor, so
	/// Title and Show can be used right after construction.
	/// </summary>
	public class TouchColorPicker : Popup
	{
		/// <summary>
		/// Set by Show. When it is black the marker is filled white, instead of with the contrast
		/// of the picked color.
		/// </summary>
		Color selected;

		Image ImageColor;
		Shape Marker;

		TextBlock TextColor;

		int _state;

		/// <summary>
		/// Raised for a press on the wheel, for each left-button move over it, and with black for a
		/// press on the background. It is raised before the marker moves and before the popup
		/// closes.
		/// </summary>
		public event ColorChangedEventHandler ColorChanged;

		public TouchColorPicker() {
			BuildUI();
		}

		/// <summary>
		/// Reached only by presses that were not marked handled on their way up from the wheel
		/// panel, so it covers the grid's bare area and the title strip.
		/// </summary>
		private void BackgroundSurface_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (this.ColorChanged != null)
				this.ColorChanged(this, new ColorChangedEventArgs() { Color = Colors.Black });

			this.IsOpen = false;
		}

		/// <summary>
		/// Marking the event handled stops it from bubbling past the panel to the grid's handler,
		/// which would otherwise also report black after a wheel press.
		/// </summary>
		private void Border_MouseDown(object sender, MouseButtonEventArgs e)
		{
			e.Handled = true;
		}

		/// <summary>
		/// Reads and writes the same text block that Show fills, so a later Show overwrites it.
		/// </summary>
		public string Title
		{
			get { return this.TextColor.Text; }
			set { this.TextColor.Text = value; }
		}

		/// <summary>
		/// The popup is opened before the color is stored. Neither step redraws the marker, whose
		/// fill only changes at the next pick.
		/// </summary>
		public void Show(string title, Color selected)
		{
			this.IsOpen = true;
			this.selected = selected;
			this.TextColor.Text = title;
		}

		private void Image_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// The position is taken in the image's own coordinates and truncated, so (63.7, 20.2)
			// becomes (63, 20). The same pixel is sampled for the event and for the marker fill.
			Image i = (Image)sender;
			Point p = e.GetPosition(i);
			Int32 x = (Int32)p.X;
			Int32 y = (Int32)p.Y;

			if (this.ColorChanged != null)
				this.ColorChanged(this, new ColorChangedEventArgs() { Color = BitmapEditor.GetColorAt(i.Source as BitmapImage, x, y) });

			// Offsets by half the marker's 50-unit size to center it on the point: x = 63, y = 20
			// gives a margin of (38, -5). The 0.75 scale set in BuildUI is about the marker's
			// center, so the centering holds.
			Marker.Margin = new Thickness((Double)x - (Marker.Width / 2d), (Double)y - (Marker.Height / 2d), 0, 0);
			Marker.Fill = this.selected == Colors.Black ? Brushes.White : BitmapEditor.GetContrast(BitmapEditor.GetColorAt(i.Source as BitmapImage, x, y));
			this.IsOpen = false;
		}

		/// <summary>
		/// Does the same steps as a press, but only while the left button is held. Each run also
		/// closes the popup.
		/// </summary>
		private void Image_MouseMove(object sender, MouseEventArgs e)
		{
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				Image i = (Image)sender;
				Point p = e.GetPosition(i);
				Int32 x = (Int32)p.X;
				Int32 y = (Int32)p.Y;

				if (this.ColorChanged != null)
					this.ColorChanged(this, new ColorChangedEventArgs() { Color = BitmapEditor.GetColorAt(i.Source as BitmapImage, x, y) });

				Marker.Margin = new Thickness((Double)x - (Marker.Width / 2d), (Double)y - (Marker.Height / 2d), 0, 0);
				Marker.Fill = this.selected == Colors.Black ? Brushes.White : BitmapEditor.GetContrast(BitmapEditor.GetColorAt(i.Source as BitmapImage, x, y));
				this.IsOpen = false;
			}
		}

		/// <summary>
		/// Must run before Title or Show, which both use TextColor. It is called only from the
		/// constructor.
		/// </summary>
		private void BuildUI()
		{
			// The wheel image path comes from factory settings and may be relative or absolute.
			ImageColor = new Image() { Source = new BitmapImage(new Uri(Factories.FactorySettings.RGBWheel, UriKind.RelativeOrAbsolute)) };

			// The marker is 50 by 50 but is drawn at 0.75 scale about its center, so it appears
			// 37.5 across.
			Marker = new Ellipse() { Width = 50d, Height = 50d, StrokeThickness = 1d, Stroke = Brushes.White, Fill = Brushes.White, RenderTransformOrigin = new Point(0.5, 0.5) };
			Marker.RenderTransform = new ScaleTransform(0.75, 0.75);

			// The Viewbox scales the wheel image to fit 128 by 128.
			Viewbox vb = new Viewbox() { Width = 128d, Height = 128d, Child = ImageColor };

			Grid g = new Grid() { Background = BitmapEditor.GetBrush(TextCodingPrecalc.PickerBackground) };
			g.Width = 640d;
			g.Height = 240d;
			g.VerticalAlignment = VerticalAlignment.Center;
			g.HorizontalAlignment = HorizontalAlignment.Center;

			// This orange panel holds the wheel and the marker. Its press handler is what
			// separates wheel presses from background presses.
			Border b1 = new Border() { Height = 128d, BorderThickness = new Thickness(0d, 0d, 0d, 0d), BorderBrush = Brushes.White, Background = Brushes.Orange, RenderTransformOrigin = new Point(0.5d, 0.5d) };

			Grid g2 = new Grid();

			// Sits in the same row-less grid as the panel, so only its top alignment places it.
			// The panel has a fixed height and default alignment, so it is centered vertically.
			Border b1b = new Border() { Height = 32d, BorderThickness = new Thickness(0d, 0d, 0d, 0d), BorderBrush = Brushes.White, Background = Brushes.Transparent, RenderTransformOrigin = new Point(0.5d, 0.5d), VerticalAlignment = VerticalAlignment.Top };

			TextColor = new TextBlock() { Text = string.Empty, Foreground  = Brushes.Black, VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(8d, 0d, 8d, 0d) };

			b1b.Child = TextColor;
			b1.Child = g2;

			// The panel starts flattened to almost zero height. The animation below grows its
			// vertical scale from 0 to 1 over one second.
			ScaleTransform sttb = new ScaleTransform(1d, 0.00001d);
			b1.RenderTransform = sttb;

			DoubleAnimation anima = new DoubleAnimation();
			anima.From = 0d;
			anima.To = 1d;
			anima.Duration = new TimeSpan(0, 0, 1);
			// A clock is made from a frozen copy of the animation and applied straight to ScaleY.
			// It is created here in BuildUI, and nothing in Show restarts it.
			AnimationTimeline t = anima.GetAsFrozen() as AnimationTimeline;
			AnimationClock c = t.CreateClock();
			sttb.ApplyAnimationClock(ScaleTransform.ScaleYProperty, c);

			g.Children.Add(b1);
			g.Children.Add(b1b);

			g2.Children.Add(vb);

			g2.Children.Add(Marker);

			Marker.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
			Marker.VerticalAlignment = System.Windows.VerticalAlignment.Top;
			// The marker's starting spot before any pick, in the panel grid's coordinates.
			Marker.Margin = new Thickness(44d, 56d, 0d, 0d);

			ImageColor.MouseDown += Image_MouseDown;
			ImageColor.MouseMove += Image_MouseMove;
			// A press on the wheel panel stops there; a press elsewhere on the surface picks black.
			b1.MouseDown += Border_MouseDown;
			g.MouseDown += BackgroundSurface_MouseDown;

			this.Child = g;
		}
	}
}
