/*
 * Extends the map control with long-press detection and a single annotation popup. A mouse press
 * records its point and starts a one-shot, one-second timer. If the timer fires before release or
 * a drag, the longpress flag is set and OnLongPress gets the map coordinate of that point. A
 * release that did not follow a long press closes any open popup. ShowPopup replaces any open
 * popup with one laid over the whole control, which renders the annotation through the InfoWidow
 * template, calls OnPopupTapped on a press and puts the marker back to its normal style when
 * closed.
 */
using System;
using System.Collections.Generic;

using GMap.NET;
using GMap.NET.WindowsPresentation;
using System.Windows.Shapes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using System.Windows.Media.Effects;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Synotec.Mobile.UI;

namespace Synotec.Win.UI.Controls
{
	/// <summary>
	/// Map control whose callbacks are plain settable delegates, each checked for null before it is
	/// called.
	/// </summary>
	public class MapControl : GMapControl
	{
		public MapControl()
		{

		}

		/// <summary>
		/// Receives the map position of the pressed point once a press has been held for a second.
		/// </summary>
		Action<PointLatLng> _onLongPress = null;
		public Action<PointLatLng> OnLongPress
		{
			get { return _onLongPress; }
			set { _onLongPress = value; }
		}

		Action<GMapMarker> _onMarkerSelected = null;
		public Action<GMapMarker> OnMarkerSelected
		{
			get { return _onMarkerSelected; }
			set { _onMarkerSelected = value; }
		}

		/// <summary>
		/// Called with the marker last passed to ShowPopup when its popup is pressed.
		/// </summary>
		Action<GMapMarker> _onPopupTapped = null;
		public Action<GMapMarker> OnPopupTapped
		{
			get { return _onPopupTapped; }
			set { _onPopupTapped = value; }
		}

		protected override void OnMouseDown(MouseButtonEventArgs e)
		{
			base.OnMouseDown(e);

			System.Diagnostics.Debug.WriteLine("Orientation - Down");

			// A press held for a second is a long press at the point pressed; the timer's
			// Elapsed is handed to the UI thread.
			lastLocation = e.GetPosition(this);
			// Cleared on every press, so the coming release can tell whether the timer fired in
			// between.
			longpress = 0;
			// The timer and its handler are made only once, so repeated presses don't add
			// handlers. AutoReset false makes each enabling fire at most once.
			if (ltimer == null) {
				ltimer = new System.Timers.Timer(1000) { AutoReset = false };
				ltimer.Elapsed += (s, a) => this.Dispatcher.BeginInvoke((Action)(() => ltimer_Elapsed(s, a)));
			}
			ltimer.Enabled = true;
		}

		Point lastLocation;

		System.Timers.Timer ltimer;

		/// <summary>
		/// 0 until the timer fires, then 1. A mouse release closes the popup only while it is 0. It
		/// is reset by the next press or by a stylus release.
		/// </summary>
		int longpress;

		StylusDevice _stylusDevice;

		/// <summary>
		/// Marker of the popup now or last shown, passed to OnPopupTapped.
		/// </summary>
		GMapMarker _pinSelected;

		private void ltimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			System.Diagnostics.Debug.WriteLine("Long tap - at " + DateTime.Now.ToLongTimeString());

			ltimer.Enabled = false;
			longpress = 1;

			if (_onLongPress != null) {
				var firstPoint = lastLocation;
				// The pixel point is truncated to whole numbers before conversion to latitude and
				// longitude.
				PointLatLng np = this.FromLocalToLatLng((int)firstPoint.X, (int)firstPoint.Y);
				if (_onLongPress != null)
					_onLongPress(new PointLatLng(np.Lat, np.Lng));
			}
		}

		protected override void OnMouseUp(MouseButtonEventArgs e)
		{
			base.OnMouseUp(e);

			System.Diagnostics.Debug.WriteLine("Up - " + OnLongPress);

			if (ltimer != null)
				ltimer.Enabled = false;

			// A release after a long press leaves the popup alone. Otherwise closing is queued on
			// the dispatcher rather than done inside the input handler.
			if (longpress == 0) {
				this.Dispatcher.BeginInvoke((Action)(() => { ClosePopup(true); } ));
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			// Dragging the map is no long press.
			if (IsDragging && ltimer != null)
				ltimer.Enabled = false;
		}

		protected override void OnStylusDown(StylusDownEventArgs e)
		{
			base.OnStylusDown(e);
		}

		protected override void OnStylusUp(StylusEventArgs e)
		{
			// A stylus release that is not a drag closes the popup the same way. A drag cancels
			// the pending long press instead.
			if (IsDragging == false) {
				this.Dispatcher.BeginInvoke((Action)(() => { ClosePopup(true); }));
			} else if (ltimer != null) {
				ltimer.Enabled = false;
			}

			System.Diagnostics.Debug.WriteLine("Up - " + OnLongPress);

			// Reset after every stylus release, unlike the mouse path, which resets only on the
			// next press.
			longpress = 0;

			base.OnStylusUp(e);
		}

		/// <summary>
		/// The base is not called, so stylus moves do nothing here.
		/// </summary>
		protected override void OnStylusMove(StylusEventArgs e)
		{
		}

		public bool PopupShowing
		{
			get {
				// True while a popup reference is held. ClosePopup and the popup content's release
				// handler clear it.
				return _popup != null;
			}
		}

		Popup _popup = null;

		public void ClosePopup(bool force)
		{
			// Does nothing when no popup is open, so repeated calls are harmless.
			if (_popup != null) {
				_popup.IsOpen = false;
				_popup = null;
			}
		}

		public void ShowPopup(GMapMarker marker, VMapAnnotation vanno)
		{

			// Any open popup is closed first, so at most one is held and the check below always
			// passes. The marker's Shape must be a MapCircleAnnotation, since its actual size
			// sizes the popup content.
			if (_popup != null) {
				_popup.IsOpen = false;
				_popup = null;
			}

			if (_popup == null) {

				_pinSelected = marker;

				var z = marker.Shape as MapCircleAnnotation;

				// The offsets start at half the shape's width to the left and its full height up,
				// so a 40 by 40 shape gives (-20, -40). The relative placement set below then ties
				// the popup to the whole control.
				Popup pp = new Popup() { HorizontalOffset = -z.ActualWidth / 2, VerticalOffset = -z.ActualHeight, PopupAnimation = PopupAnimation.Fade, Placement = PlacementMode.Top, AllowsTransparency = true };

				var zbrd = new Border() { Width = z.ActualWidth, Height = z.ActualHeight, BorderBrush = System.Windows.Media.Brushes.Transparent, Background = System.Windows.Media.Brushes.Transparent };

				// Releases within half a second of the last accepted one are ignored, and so are
				// releases while the map drags. Otherwise the popup closes.
				zbrd.MouseUp += (s, ev) => {

					if (DateTime.Now.Subtract(recac).TotalSeconds < 0.5D)
						return;

					recac = DateTime.Now;

					if (IsDragging)
						return;

					if (pp != null) {
						pp.IsOpen = false;
						pp = null;
						_popup = null;
					}
				};

				// FindResource throws if no InfoWidow resource is found from this control, and
				// that happens before the popup is opened.
				ControlTemplate ct = this.FindResource("InfoWidow") as ControlTemplate;
				var holder = new ContentControl() { Background = System.Windows.Media.Brushes.Black, Template = ct, Content = vanno };

				zbrd.MouseDown += (ss, ee) => {
					// The tap callback needs no drag and more than half a second since the last
					// accepted release, but the popup closes on every press either way.
					if (_onPopupTapped != null && IsDragging == false && DateTime.Now.Subtract(recac).TotalSeconds > 0.5D)
						_onPopupTapped(_pinSelected);
					ClosePopup(true);
				};

				zbrd.Child = holder;

				pp.Child = zbrd;

				pp.Closed += (s1, e1) => {
					// On close, the marker's circle returns to its unfocused style.
					if (vanno != null)
						if (vanno.ToNative() != null)
							if (vanno.ToNative().Shape != null)
								((MapCircleAnnotation)vanno.ToNative().Shape).SetDisplayStyle(false, false);
				};

				// Sizes the popup to cover the control. If that throws, only the placement and
				// target are set.
				try {
					pp.Placement = PlacementMode.Relative;
					pp.PlacementTarget = this;
					pp.PlacementRectangle = new Rect() { Width = this.ActualWidth, Height = this.ActualHeight, X = 0D, Y = 0D };
					pp.Width = this.ActualWidth;
					pp.Height = this.ActualHeight;

				} catch {
					pp.Placement = PlacementMode.Relative;
					pp.PlacementTarget = this;
				}

				pp.IsOpen = true;

				_popup = pp;

				System.Diagnostics.Debug.WriteLine("Just did this ...");
			}
		}

		/// <summary>
		/// Time of the last accepted release on the popup content; it starts at construction time.
		/// </summary>
		DateTime recac = DateTime.Now;

		private void MapControl_PreviewTouchUp(object sender, MouseButtonEventArgs e)
		{
		}

		private void MapControl_SizeChanged(object sender, EventArgs e)
		{

		}

		public override Path CreateRoutePath(List<Point> localPath, bool addBlurEffect)
		{
			return base.CreateRoutePath(localPath, addBlurEffect);
		}

		// Release as much memory as possible.
		public override void Dispose()
		{
			base.Dispose();
			System.GC.SuppressFinalize(this);
		}
	}


}
