/*
 * Draws map markers as filled circles and gives them a hover highlight. MapCircleAnnotation takes
 * a map marker and an annotation and copies its size, brushes and pens from them. Once loaded, it
 * centers the marker on its position and builds a DrawingVisual as its only visual child. When
 * tapping is enabled, mouse enter and leave call SetDisplayStyle, which swaps the stroke, animates
 * the scale between 1 and 1.1, recolors the drop shadow and rebuilds the drawing. DrawingVisualFx
 * is a drawing visual with an Effect dependency property whose changes are passed to an instance
 * method.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using GMap.NET;
using GMap.NET.WindowsPresentation;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;

using Synotec.Mobile.UI;
using System.Windows.Controls.Primitives;

namespace Synotec.Win.UI.Controls
{
	/// <summary>
	/// Element that holds one DrawingVisual child, rebuilt from the current stroke brush whenever
	/// UpdateVisual is forced. It relies on the VisualChildrenCount and GetVisualChild overrides to
	/// get that child rendered.
	/// </summary>
	public class MapCircleAnnotation : FrameworkElement
	{
		// Effects
		public DropShadowEffect ShadowEffect;

		/// <summary>
		/// Shared by all instances and built once from the marker font family setting, bold and
		/// upright.
		/// </summary>
		static readonly Typeface typeface;

		/// <summary>
		/// Set once in the constructor. Its Offset is moved to center the element, and its ZIndex
		/// follows the annotation.
		/// </summary>
		public readonly GMapMarker _gMarker;
		/// <summary>
		/// Rebuilt whenever Text is set, from the current text, FontSize and foreground brush.
		/// </summary>
		FormattedText text;
		Brush Backgrnd;
		Brush foreGround;
		Pen _stroke;
		Pen _strokearrow;
		public double FontSize;
		Double? _angle = null;
		public bool IsChanged = false;
		string _text = string.Empty;
		/// <summary>
		/// The single visual child, kept in step with the visual tree by the Child setter.
		/// </summary>
		Visual _child = null;
		int _state;

		VMapAnnotation Anno;

		/// <summary>
		/// Render transform about the element's center. SetDisplayStyle animates both of its axes.
		/// </summary>
		readonly ScaleTransform st;

		static MapCircleAnnotation()
		{
			typeface = new Typeface(new FontFamily(TextCodingPrecalc.MarkerFontFamily), FontStyles.Normal, FontWeights.Bold, FontStretches.Normal);
		}


		/// <summary>
		/// Writes red and orange into the annotation's two colors before reading anything from it,
		/// so these values replace whatever the caller set. The annotation's Stroke must be a solid
		/// color brush, since the shadow color is read from it after the cast.
		/// </summary>
		public MapCircleAnnotation(GMapMarker m, VMapAnnotation v)
		{

			this._gMarker = m;
			// Stacking order comes from the annotation's index.
			this._gMarker.ZIndex = v.Index;

			v.Color = Colors.Red;
			v.Color2 = Colors.Orange;

			this.Anno = v;

			// Width and height both take the diameter, and CreateVisual and the offset math rely
			// on that square shape.
			this.Width = v.Diameter;
			this.Height = v.Diameter;

			Backgrnd = Anno.Fill;
			foreGround = new SolidColorBrush(Anno.Color2);
			// Brushes and pens are frozen so they can't be changed afterwards. SetDisplayStyle
			// makes new pens instead of editing these.
			Backgrnd.Freeze();
			foreGround.Freeze();

			_stroke = new Pen() { Brush = v.Stroke as SolidColorBrush, Thickness = 1.25d };
			_stroke.Freeze();

			_strokearrow = new Pen() { Brush = v.StrokeArrow as SolidColorBrush, Thickness = 1.25d };
			_strokearrow.Freeze();

			// FontSize has to be set before Text, because setting Text builds the formatted text
			// from it.
			FontSize = 11d;
			this.Text = string.Empty;

			this.RenderTransformOrigin = new Point(0.5, 0.5);
			this.Loaded += MapCircleAnnotation_Loaded;
			this.ShadowEffect = new DropShadowEffect() { ShadowDepth = 0, BlurRadius = 8, Color = ((SolidColorBrush)this._stroke.Brush).Color };

			this.Effect = this.ShadowEffect;

			// Keyboard focus is allowed only for annotations that accept taps.
			this.Focusable = v.IsTapEnabled;
			st = new ScaleTransform(1d, 1d);
			this.RenderTransform = st;
		}

		/// <summary>
		/// Invoke called from the UI thread runs Draw2 at once, after the element is in the tree.
		/// </summary>
		void MapCircleAnnotation_Loaded(object sender, RoutedEventArgs e)
		{
			Dispatcher.Invoke(new Action(Draw2));
		}

		void MapCircleAnnotation_SizeChanged(object sender, SizeChangedEventArgs e)
		{
		}

		private void Draw2()
		{
			// Offsets the marker by half the element's size, so a 40-unit circle gets (-20, -20)
			// and its center sits on the map point. Layout is updated before the visual is
			// rebuilt.
			this._gMarker.Offset = new Point(-this.Width / 2f, -this.Height / 2f);
			this.UpdateLayout();
			this.UpdateVisual(true);
		}

		/// <summary>
		/// Each branch makes a new frozen stroke pen (orange when focused, white otherwise), and
		/// the drawing is then rebuilt, so it picks up the new brush.
		/// </summary>
		public void SetDisplayStyle(bool focused, bool selected)
		{

			if (focused)
			{
				this.Background = Brushes.Red;
				this.Foreground = Brushes.White;
				this._stroke = new Pen() { Brush = Brushes.Orange, Thickness = 2d };
				this._stroke.Freeze();

				// BeginAnimation replaces any running scale animation. With an explicit start of
				// 1, the element snaps to normal size before growing to 1.1 over a quarter second.
				DoubleAnimation a = new DoubleAnimation(1d, 1.1d, new Duration(TimeSpan.FromSeconds(0.25)));
				a.AutoReverse = false;
				this.st.BeginAnimation(ScaleTransform.ScaleXProperty, a);
				a = new DoubleAnimation(1d, 1.1d, new Duration(TimeSpan.FromSeconds(0.25)));
				a.AutoReverse = false;
				this.st.BeginAnimation(ScaleTransform.ScaleYProperty, a);

				this.ShadowEffect.Color = Colors.White;

				UpdateVisual(true);
			}
			else
			{
				this.Background = Backgrnd;
				this.Foreground = this.foreGround;
				this._stroke = new Pen() { Brush = Brushes.White, Thickness = 1d };
				this._stroke.Freeze();

				// Shrinks from 1.1 back to 1 in a tenth of a second, starting at 1.1 even if the
				// grow had not finished.
				DoubleAnimation a = new DoubleAnimation(1.1d, 1d, new Duration(TimeSpan.FromSeconds(0.1)));
				a.AutoReverse = false;
				this.st.BeginAnimation(ScaleTransform.ScaleXProperty, a);
				a = new DoubleAnimation(1.1d, 1d, new Duration(TimeSpan.FromSeconds(0.1)));
				a.AutoReverse = false;
				this.st.BeginAnimation(ScaleTransform.ScaleYProperty, a);

				this.ShadowEffect.Color = Colors.Gray;

				UpdateVisual(true);
			}
		}

		protected override void OnTouchDown(TouchEventArgs e)
		{
			base.OnTouchDown(e);
		}

		protected override void OnMouseUp(MouseButtonEventArgs e)
		{
			base.OnMouseUp(e);
		}

		/// <summary>
		/// Highlights only when the annotation accepts taps, and leaves the event unhandled for
		/// other listeners.
		/// </summary>
		protected override void OnMouseEnter(MouseEventArgs e)
		{
			base.OnMouseEnter(e);
			if (Anno != null)
			{
				if (Anno.IsTapEnabled)
				{
					this.SetDisplayStyle(true, false);
				}
			}
			e.Handled = false;
		}

		protected override void OnMouseLeave(MouseEventArgs e)
		{
			base.OnMouseLeave(e);
			if (Anno != null)
			{
				if (Anno.IsTapEnabled)
				{
					this.SetDisplayStyle(false, false);
				}
			}
			e.Handled = false;
		}

		/// <summary>
		/// Plain field wrappers. Setting them does not redraw; a later UpdateVisual(true) or
		/// SetDisplayStyle call does.
		/// </summary>
		public Brush Background
		{
			get { return Backgrnd; }
			set { Backgrnd = value; }
		}

		public Brush Foreground
		{
			get { return foreGround; }
			set { foreGround = value; }
		}

		public Pen Stroke
		{
			get { return _stroke; }
			set { _stroke = value; }
		}

		public Pen StrokeArrow
		{
			get { return _strokearrow; }
			set { _strokearrow = value; }
		}

		public Double? Angle
		{
			get { return _angle; }
			set { _angle = value; }
		}

		void BuildVisual()
		{
			// Uses the current UI culture and left-to-right flow.
			text = new FormattedText(_text, System.Threading.Thread.CurrentThread.CurrentUICulture, FlowDirection.LeftToRight, typeface, FontSize, foreGround);
		}

		public string Text
		{
			get { return _text; }
			set
			{
				_text = value;
				BuildVisual();
			}
		}

		/// <summary>
		/// Removes the old child from the visual tree before attaching the new one, so at most one
		/// child is registered. Setting null just removes the old one.
		/// </summary>
		public virtual Visual Child
		{
			get { return _child; }
			set
			{
				if (_child != null)
				{
					this.RemoveVisualChild(_child);
					_child = null;
				}

				_child = value;

				if (_child != null)
				{
					this.AddVisualChild(_child);
				}
			}
		}

		/// <summary>
		/// Only a forced update rebuilds the child, and the result is true either way.
		/// </summary>
		public bool UpdateVisual(bool forceUpdate)
		{
			if (forceUpdate)
			{
				this.Child = CreateVisual();
			}

			return true;
		}

		/// <summary>
		/// Fills a disk by drawing 5-wide vertical lines between the top and bottom edges of the
		/// circle at many x positions, all in the current stroke brush. The angle runs from 0 to
		/// 6.2 in steps of 0.1, and each step places a line at x = r + r·sin(angle) spanning y = r
		/// ± r·cos(angle).
		/// </summary>
		private DrawingVisual CreateVisual()
		{
			DrawingVisual d = new DrawingVisual();

			// Shifts the drawing up and left by half the element's size.
			d.Transform = new TranslateTransform(-this.Width / 2d, -this.Height / 2d);

			// Truncated to a whole number, so a width of 40.6 draws a 40-unit circle.
			int num = (int)this.Width;
			DrawingContext context = d.RenderOpen();

			using (context)
			{
				double stroke = 5d;
				double diameter = num;

				double xx = 0d;

				for (xx = 0d; xx <= Math.PI * 2d; xx += 0.1d)
				{
					//height
					double height = Math.Cos(xx) * (diameter / 2d);

					//width
					double width = Math.Sin(xx) * (diameter / 2d);

					// Only steps whose half-height exceeds 2 draw, and the upper bound holds
					// whenever the diameter is over 4. For a diameter of 40 (r = 20), angle 0
					// gives a line at x = 20 from y = 0 to 40, and angle 1.0 gives x ≈ 36.8 from y
					// ≈ 9.2 to 30.8. Steps with negative cosine are skipped; they would repeat
					// lines already drawn.
					if (height > 2 && height < diameter - 2)
					{
						Pen outlinePen = new Pen(this._stroke.Brush, stroke);
						Point center = new Point((diameter / 2d), diameter / 2d);
						Point nextPoint = new Point((center.X + (width)), (center.Y + (height)));
						Point previousPoint = new Point((center.X + (width)), (center.Y - (height)));

						context.DrawLine(outlinePen, previousPoint, nextPoint);
					}
				}
			}

			return d;
		}

		/// <summary>
		/// Reports one child exactly when Child is set, which is how WPF finds the drawing to
		/// render.
		/// </summary>
		protected override int VisualChildrenCount
		{
			get { return (_child == null ? 0 : 1); }
		}

		protected override Visual GetVisualChild(int index)
		{
			// Only index 0 exists; any other index throws.
			if (index != 0)
				throw new ArgumentOutOfRangeException();

			return _child;
		}
	}

	/// <summary>
	/// A DrawingVisual that carries an Effect as a dependency property. A change marks it for
	/// re-render and passes the new effect to AdjustContentOffset.
	/// </summary>
	public class DrawingVisualFx : DrawingVisual
	{
		public static readonly DependencyProperty EffectProperty = DependencyProperty.Register(TextCodingPrecalc.EffectPropertyName, typeof(Effect), typeof(DrawingVisualFx), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, EffectProperty_Changed));

		public Effect Effect
		{
			get { return (Effect)GetValue(EffectProperty); }
			set { SetValue(EffectProperty, value); }
		}

		static void EffectProperty_Changed(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			DrawingVisualFx that = sender as DrawingVisualFx;

			// A new value that is not an Effect arrives as null.
			if (that != null)
				that.AdjustContentOffset(e.NewValue as Effect);
		}

		private void AdjustContentOffset(Effect effect)
		{
		}
	}
}
