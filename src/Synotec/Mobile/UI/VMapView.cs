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
using Synotec.Common.Services;

namespace Synotec.Mobile.UI
{
	/// <summary>
	/// View model for a native map; its setters go through SetProperty, and the callbacks below are
	/// invoked only through the On* methods.
	/// </summary>
	public class VMapView : VVisualElement
    {
		GeoMapType _MapType = GeoMapType.Street;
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
		/// Writes the backing fields directly instead of going through SetProperty, so only the
		/// SelectionChanged callback reports the change. It runs after both fields are set.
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

		/// <summary>
		/// Only Selected is updated here. SelectedIndex keeps its previous value.
		/// </summary>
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

		public MapView ToNative()
		{
			return (MapView)Element;
		}

		/// <summary>
		/// Caller must pass a MapView; the cast throws otherwise. Handlers are added on every call,
		/// so attaching twice without Detach subscribes twice.
		/// </summary>
		public override void Attach(FrameworkElement element)
		{
			Element = element;
			var n = (MapView)Element;
			n.LongPressed += Map_LongPressed;
			n.SelectionChanged += Map_SelectionChanged;
			n.PopupTapped += Map_PopupTapped;
		}

		private void Map_LongPressed(object sender, PointLatLng point)
		{
			var selected = new GeoPoint { Latitude = point.Lat, Longitude = point.Lng };
			OnLongPressed(selected);
		}

		/// <summary>
		/// The marker carries no index, so the current SelectedIndex is passed through as it is.
		/// </summary>
		private void Map_SelectionChanged(object sender, GMapMarker marker)
		{
			var selected = new GeoPoint { Latitude = marker.Position.Lat, Longitude = marker.Position.Lng };
			OnSelectionChanged(selected, SelectedIndex);
		}

		private void Map_PopupTapped(object sender, GMapMarker marker)
		{
			OnPopupTapped();
		}

		/// <summary>
		/// Returns true for every property without touching the map, so setters never push values
		/// to the native control.
		/// </summary>
		protected override bool SetNativeProperty([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
		{
			return true;
		}

		/// <summary>
		/// The only supported name is "ShowRoute". ApiZoom takes the way points and ApplyZoom
		/// follows it, in that order. Any other name throws NotSupportedException.
		/// </summary>
		protected override bool CallNative(object[] parameters, [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
		{
			switch (methodName)
			{
				case "ShowRoute":
					var wayPoints = (List<GeoPoint>)parameters[0];
					ToNative().ApiZoom(wayPoints);
					ToNative().ApplyZoom();
					return true;
			}
			throw new NotSupportedException("Unknown Native method");
		}

		public void ShowRoute(List<GeoPoint> wayPoints)
		{
			CallNative(new object[] { wayPoints }, "ShowRoute");
		}

		/// <summary>
		/// Handlers are removed only while a data context is present.
		/// </summary>
		public override void Detach()
		{
			if (GetDataContext() != null)
			{
				ToNative().LongPressed -= Map_LongPressed;
				ToNative().SelectionChanged -= Map_SelectionChanged;
				ToNative().PopupTapped -= Map_PopupTapped;
			}
		}
			
	}


	/// <summary>
	/// Marker view model. Latitude and Longitude are plain properties rather than SetProperty ones.
	/// </summary>
	public class VMapAnnotation : VVisualElement, ILatLng
	{
		public GMapMarker ToNative()
		{
			return (GMapMarker)Element;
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

		public override void Attach(FrameworkElement element)
		{
			Element = element;
			var n = (GMapMarker)Element;

		}

		protected override bool SetNativeProperty([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
		{
			return true;
		}

		public override void Detach()
		{
		}

		/// <summary>
		/// True when either label exists and has non-whitespace text. A null label counts as empty.
		/// </summary>
		public bool HasPopup()
		{
			return ((Title != null) && (!string.IsNullOrWhiteSpace(Title.Text))) || ((Subtitle != null) && (!string.IsNullOrWhiteSpace(Subtitle.Text)));
		}
	}
}
