/*
 * Two V elements wrap map objects built on GMap.NET. VMapView keeps the map's state (type, region,
 * center, annotations and selection) as properties. On Attach it subscribes to the native
 * MapView's long-press, marker-selected and popup-tapped events, turns GMap coordinates into
 * GeoPoints and forwards them to the SelectionChanged, LongPressed and PopupTapped actions; Detach
 * unsubscribes them. Property changes are not pushed to the native map, and ShowRoute is the one
 * native call. VMapAnnotation describes a single marker (position, labels, icon, drawing and
 * editing options), and after Attach it exposes the GMapMarker of the MapCircleAnnotation it is
 * drawn as.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Synotec.Win.UI.Controls;
using System.Windows.Interop;
using GMap.NET;
using GMap.NET.WindowsPresentation;
using Synotec.Common;
using Synotec.Common.Utils;
using System.Windows.Media;

namespace Synotec.Mobile.UI
{
	public class VMapView : VVisualElement
    {
		GeoMapType _MapType = GeoMapType.Standard;
		public GeoMapType MapType
		{
			get { return _MapType; }
			set { SetProperty(ref _MapType, value); }
		}

		bool _ShowUserLocation = false;
		public bool ShowUserLocation
		{
			get { return _ShowUserLocation; }
			set { SetProperty(ref _ShowUserLocation, value); }
		}

		VMapAnnotation _UserLocation;
		public VMapAnnotation UserLocation
		{
			get { return _UserLocation; }
			set { SetProperty(ref _UserLocation, value); }
		}

		string _Attribution = "Copyright by OpenStreetMap";
		public string Attribution
		{
			get { return _Attribution; }
			set { SetProperty(ref _Attribution, value); }
		}

		GeoPoint _Selected;
		public GeoPoint Selected
		{
			get { return _Selected; }
			set { SetProperty(ref _Selected, value); }
		}

		/// <summary>
		/// -1 means no annotation is selected.
		/// </summary>
		int _SelectedIndex = -1;
		public int SelectedIndex
		{
			get { return _SelectedIndex; }
			set { SetProperty(ref _SelectedIndex, value); }
		}

		VDynamicLayout<VMapAnnotation> _Annotations;
		public VDynamicLayout<VMapAnnotation> Annotations
		{
			get { return _Annotations; }
			set { SetProperty(ref _Annotations, value); }
		}

		MapRegion _Region;
		public MapRegion Region
		{
			get { return _Region; }
			set { SetProperty(ref _Region, value); }
		}

		GeoPoint _Center;
		public GeoPoint Center
		{
			get { return _Center; }
			set { SetProperty(ref _Center, value); }
		}

		Action<VMapView> _SelectionChanged;
		public Action<VMapView> SelectionChanged
		{
			get { return _SelectionChanged; }
			set { SetProperty(ref _SelectionChanged, value); }
		}

		/// <summary>
		/// Writes the backing fields directly rather than through the setters, so SetProperty is
		/// not called for Selected or SelectedIndex before the action runs.
		/// </summary>
		public virtual void OnSelectionChanged(GeoPoint selected, int selectedIndex)
		{
			_Selected = selected;
			_SelectedIndex = selectedIndex;
			InvokeActionIfExists(SelectionChanged, this);
		}

		Action<VMapView> _LongPressed;
		public Action<VMapView> LongPressed
		{
			get { return _LongPressed; }
			set { SetProperty(ref _LongPressed, value); }
		}

		public virtual void OnLongPressed(GeoPoint selected)
		{
			_Selected = selected;
			InvokeActionIfExists(LongPressed, this);
		}

		Action<VMapView> _PopupTapped;
		public Action<VMapView> PopupTapped
		{
			get { return _PopupTapped; }
			set { SetProperty(ref _PopupTapped, value); }
		}

		public virtual void OnPopupTapped()
		{
			InvokeActionIfExists(PopupTapped, this);
		}

		/// <summary>
		/// Hides the base ToNative with a typed result. The cast throws if the native element is
		/// not a MapView.
		/// </summary>
		public new MapView ToNative()
		{
			return (MapView)NativeElement;
		}

		public override void Attach(FrameworkElement element)
		{
			NativeElement = element;
			// The cast fails with InvalidCastException for any element that is not a MapView,
			// before any handler is subscribed.
			var n = (MapView)NativeElement;
			n.LongPressed += Map_LongPressed;
			n.MarkerSelected += Map_SelectionChanged;
			n.PopupTapped += Map_PopupTapped;
		}

		private void Map_LongPressed(object sender, PointLatLng point)
		{
			// GMap's Lat and Lng become the GeoPoint's Latitude and Longitude, the same mapping
			// used for markers below.
			var selected = new GeoPoint { Latitude = point.Lat, Longitude = point.Lng };
			OnLongPressed(selected);
		}

		private void Map_SelectionChanged(object sender, GMapMarker marker)
		{
			var selected = new GeoPoint { Latitude = marker.Position.Lat, Longitude = marker.Position.Lng };
			// The marker carries no index here, so the current SelectedIndex is passed on
			// unchanged; only Selected takes the marker's position.
			OnSelectionChanged(selected, SelectedIndex);
		}

		private void Map_PopupTapped(object sender, GMapMarker marker)
		{
			OnPopupTapped();
		}

		/// <summary>
		/// Returns true without touching the native map, so changes to MapType, Region, Center and
		/// the other properties are not pushed to it.
		/// </summary>
		protected override bool SetNativeProperty([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
		{
			return true;
		}

		/// <summary>
		/// The only supported name is "ShowRoute": the map draws the way points as its route. Any
		/// other name throws NotSupportedException.
		/// </summary>
		protected override bool CallNative(object[] parameters, [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
		{
			switch (methodName)
			{
				case "ShowRoute":
					// The first parameter must be a List<GeoPoint>; anything else throws
					// InvalidCastException.
					var wayPoints = (List<GeoPoint>)parameters[0];
					ToNative().ShowRoute(wayPoints);
					return true;
			}
			throw new NotSupportedException("Unknown Native method");
		}

		public void ShowRoute(List<GeoPoint> wayPoints)
		{
			// Passes the method name explicitly, since CallerMemberName would supply the same name
			// only when called directly from here.
			CallNative(new object[] { wayPoints }, "ShowRoute");
		}

		public override void Detach()
		{
			// Handlers are removed only when a data context is present.
			if (GetDataContext() != null)
			{
				ToNative().LongPressed -= Map_LongPressed;
				ToNative().MarkerSelected -= Map_SelectionChanged;
				ToNative().PopupTapped -= Map_PopupTapped;
			}
		}
			
	}


	/// <summary>
	/// Implements ILatLng through its Latitude and Longitude properties.
	/// </summary>
	public class VMapAnnotation : VVisualElement, ILatLng
	{
		/// <summary>
		/// Set only by Attach; stays null until then.
		/// </summary>
		GMapMarker _Marker;

		public VMapAnnotation()
		{
		}

		/// <summary>
		/// An annotation at the given point.
		/// </summary>
		public VMapAnnotation(GeoPoint position)
		{
			Position = position;
		}

		/// <summary>
		/// The map marker this annotation is drawn as (null until attached).
		/// </summary>
		public new GMapMarker ToNative()
		{
			return _Marker;
		}
		VLabel _Title;
		public VLabel Title
		{
			get { return _Title; }
			set { SetProperty(ref _Title, value); }
		}

		VLabel _Subtitle;
		public VLabel Subtitle
		{
			get { return _Subtitle; }
			set { SetProperty(ref _Subtitle, value); }
		}

		VImage _Icon;
		public VImage Icon
		{
			get { return _Icon; }
			set { SetProperty(ref _Icon, value); }
		}

		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public int Index { get; set; }
		public bool Selected { get; set; }

		/// <summary>
		/// Latitude and Longitude as one point.
		/// </summary>
		public GeoPoint Position
		{
			// Each read builds a new GeoPoint from the two doubles, and a write copies the two
			// values out of the point given.
			get { return new GeoPoint { Latitude = Latitude, Longitude = Longitude }; }
			set { Latitude = value.Latitude; Longitude = value.Longitude; }
		}

		/// <summary>
		/// Drawing of the marker (MapCircleAnnotation): fill and text colours, size, outline and
		/// arrow pens, and whether a tap selects it.
		/// </summary>
		public Color Color { get; set; }
		public Color Color2 { get; set; }
		public double Diameter { get; set; }
		public Brush Fill { get; set; }
		public Brush Stroke { get; set; }
		public Brush StrokeArrow { get; set; }
		public bool IsTapEnabled { get; set; }

		/// <summary>
		/// A pin the user places (and may remove or move), as the map capture screen's pin.
		/// </summary>
		public bool IsRemoveable { get; set; }
		public bool IsDraggable { get; set; }

		/// <summary>
		/// The element is the marker's shape, a MapCircleAnnotation, and its marker is the native map
		/// object.
		/// </summary>
		public override void Attach(FrameworkElement element)
		{
			NativeElement = element;
			var n = (MapCircleAnnotation)NativeElement;
			// The marker is taken from the shape's _gMarker field, so ToNative returns the GMap
			// object rather than the WPF shape.
			_Marker = n._gMarker;
		}

		/// <summary>
		/// Returns true without updating the marker, so property changes after Attach are not
		/// reflected on the map.
		/// </summary>
		protected override bool SetNativeProperty([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
		{
			return true;
		}

		public override void Detach()
		{
		}

		public bool HasPopup()
		{
			// A popup exists when either label has non-whitespace text. For example, a null Title
			// with a Subtitle of "  " gives false, and a Subtitle of "Exit" gives true.
			return ((Title != null) && (!string.IsNullOrWhiteSpace(Title.Text))) || ((Subtitle != null) && (!string.IsNullOrWhiteSpace(Subtitle.Text)));
		}
	}
}
