/*
 * Hosts a map from the control template and keeps three overlays in fields: one user location
 * marker, one annotation marker and one route. Each setter swaps the old overlay out of the map's
 * Markers for the new one. An overlay set before the template exists is only stored, and
 * OnApplyTemplate adds it later. Taps, popup taps and long presses come back from the map through
 * callbacks set in OnApplyTemplate and are raised again as MarkerSelected, PopupTapped and
 * LongPressed, with a tap on the user location marker counting as PopupTapped.
 */
using Synotec.Common;
using Synotec.Win;
using Synotec.Win.UI;
using Synotec.Win.UI.Controls;
using GMap.NET;
using GMap.NET.WindowsPresentation;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.AccessControl;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace Synotec.Win.UI.Controls
{
    public class MapView:Control
    {
        /// <summary>
        /// Raised for taps on any marker other than the user location marker.
        /// </summary>
        public event EventHandler<GMapMarker> MarkerSelected;
        public event EventHandler<GMapMarker> PopupTapped;
        public event EventHandler<GMap.NET.PointLatLng> LongPressed;

        private Grid gridContainer;
        private MapControl mapControl;
        private GMapMarker userLocationMarker;
        private GMapRoute routeMarker;
        private GMapMarker annotationMarker;

        /// <summary>
        /// Null until OnApplyTemplate has found the map part.
        /// </summary>
        public MapControl Map
        {
            get
            {
                return mapControl;
            }
        }

        static MapView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MapView), new FrameworkPropertyMetadata(typeof(MapView)));
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            gridContainer = GetTemplateChild("gridContainer") as Grid;

            if (gridContainer != null)
            {
                // The grid's manipulation events are hooked to handlers that do nothing with them.
                gridContainer.ManipulationStarting += mapControl_ManipulationStarting;
                gridContainer.ManipulationDelta += mapControl_ManipulationDelta;
            }
            
            mapControl = GetTemplateChild("CefMapView") as MapControl;

            if (mapControl != null)
            {
                // Top-left alignment pins the map to the container's corner instead of centring
                // it.
                mapControl.HorizontalAlignment = HorizontalAlignment.Left;
                mapControl.VerticalAlignment = VerticalAlignment.Top;

                // The map reports taps and long presses through these callbacks.
                mapControl.OnMarkerSelected = handleTap;
                mapControl.OnPopupTapped = handlePopupTap;
                mapControl.OnLongPress = handleLongPress;

                // Overlays set before the template existed are added now: the annotation first,
                // then the user location, then the route.
                if (annotationMarker != null)
                {
                    mapControl.Markers.Add(annotationMarker);
                }

                if (userLocationMarker != null)
                {
                    mapControl.Markers.Add(userLocationMarker);
                }

                if (routeMarker != null)
                {
                    mapControl.Markers.Add(routeMarker);
                }
            }

            base.OnApplyTemplate();
        }

        /// <summary>
        /// Holds the map's zoom from the start of the latest interaction; it is 100 only until the
        /// first one.
        /// </summary>
        private double startZoom = 100.0;

        /// <summary>
        /// Taken once, at the first interaction, and kept after that, because it is only set while
        /// null.
        /// </summary>
        private PointLatLng? startPosition;

        void OnInteractionStarted(Object sender,System.Windows.RoutedEventArgs e)
        {
            if (mapControl != null)
            {
                startZoom = mapControl.Zoom;

                if (startPosition == null)
                {
                    startPosition = mapControl.Position;
                }
            }
        }

        void OnInteractionDelta(Object sender, System.Windows.RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Sets the user location.
        /// </summary>
        /// <param name="marker">The marker.</param>
        public void SetUserLocation(GMapMarker marker)
        {
            // A null marker is ignored and the current one stays.
            if (marker != null)
            {
                if (this.mapControl != null)
                {
                    if (this.userLocationMarker != null)
                    {
                        this.mapControl.Markers.Remove(this.userLocationMarker);
                    }

                    this.mapControl.Markers.Add(marker);
                }

                // Stored even with no map yet, so OnApplyTemplate can add it later.
                this.userLocationMarker = marker;
            }
        }

        /// <summary>
        /// Sets the annotations.
        /// </summary>
        /// <param name="markers">The markers.</param>
        public void SetAnnotations(IEnumerable<GMapMarker> markers)
        {
            // Only the first marker is kept: passing three shows only the first, and an empty
            // sequence removes the current annotation and leaves none. Null changes nothing.
            if (markers != null)
            {
                if (this.mapControl != null && this.annotationMarker != null)
                {
                    this.mapControl.Markers.Remove(this.annotationMarker);
                }

                this.annotationMarker = markers.FirstOrDefault();

                if (this.mapControl != null && this.annotationMarker != null)
                {
                    this.mapControl.Markers.Add(this.annotationMarker);
                }
            }
        }

        /// <summary>
        /// Shows the route.
        /// </summary>
        /// <param name="wayPoints">The way points.</param>
        public void ShowRoute(List<GeoPoint> wayPoints)
        {
            if (wayPoints != null)
            {
                if (this.mapControl != null && this.routeMarker != null)
                {
                    this.mapControl.Markers.Remove(this.routeMarker);
                }

                // Each GeoPoint's Latitude and Longitude become a PointLatLng in list order, so a
                // point at 52.5, 13.4 becomes PointLatLng(52.5, 13.4). An empty list gives a route
                // with no points.
                this.routeMarker = new GMapRoute(wayPoints.Select(gp => new PointLatLng(gp.Latitude, gp.Longitude)));

                if (this.mapControl != null)
                {
                    this.mapControl.Markers.Add(this.routeMarker);
                }
            }
        }
                        
        void mapControl_ManipulationStarting(Object sender, System.Windows.Input.ManipulationStartingEventArgs e)
        {
        }

        void mapControl_ManipulationDelta(Object sender, System.Windows.Input.ManipulationDeltaEventArgs e)
        {
        }
        
        void mapControl_ManipulationCompleted(Object sender, System.Windows.Input.ManipulationCompletedEventArgs e)
        {
        }

        private void handleTap(GMapMarker m)
        {
            // A reference check: the tapped marker must be the very instance passed to
            // SetUserLocation.
            if (m == userLocationMarker)
            {
                if (this.PopupTapped != null)
                {
                    this.PopupTapped(this, m);
                }
            }
            else
            {
                if (this.MarkerSelected != null)
                {
                    this.MarkerSelected(this, m);
                }
            }
        }

        /// <summary>
        /// Raised with the marker whose popup was tapped.
        /// </summary>
        private void handlePopupTap(GMapMarker m)
        {
            if (this.PopupTapped != null)
            {
                this.PopupTapped(this, m);
            }
        }

        /// <summary>
        /// Passes on the map position that was long-pressed.
        /// </summary>
        private void handleLongPress(PointLatLng p)
        {
            if (this.LongPressed != null)
            {
                this.LongPressed(this, p);
            }
        }
    }
}
