using System;
using System.Linq;
using System.Globalization;
using System.Collections.Generic;
using System.Net;
using System.Text;
using Synotec.Common;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Mobile.Abstraction;
using Synotec.Mobile.UI;
using Synotec.Mobile.Workers;


namespace Synotec.Mobile.Presenters {
    /// <summary>
    /// Conctrol for interaction with ViewMap(content page)
    /// </summary>
    public class MapDisplayVPage : VPage {

        /// <summary>
        /// Map View (Control Interface)
        /// </summary>
        public VMapView Map { get; set; }

        /// <summary>
        /// The map and the nav bar under the names the presenter uses (not joined to the page
        /// again).
        /// </summary>
        [IgnoreState]
        public VMapView VwMap => Map;

        public MapDisplayNavBar NavigationBar => NavBar == null ? null : new MapDisplayNavBar(NavBar);
    }

    /// <summary>
    /// Overriden version of Map Display PR
    /// </summary>
    public partial class MapDisplayPR : PagePresenterBase<object, MapDisplayVPage> {
        /// <summary>
        /// Positions to show, or to send for routing when routingAddress is set. In camera mode an
        /// empty list means a photo is taken on the first resume.
        /// </summary>
        private List<GeoPosition> positions;
        private bool captureFromCamera;
        private bool hasResumed;
        private GeoMapType mapType;
        private string routingAddress;

        /// <summary>
        /// Raised when the positions or the route to show change; the page draws them.
        /// </summary>
        public event Action<VDynamicLayout<VMapAnnotation>> OnAnnotationsChanged;
        public event Action<List<GeoPoint>> OnRouteChanged;

        /// <summary>
        /// Set while a route is shown: the right nav button then opens directions.
        /// </summary>
        public bool RouteToDirections { get; set; }

        /// <summary>
        /// Initialise, override
        /// </summary>
        /// <param name="parameters"></param>
        protected override void InitialiseModel(object[] parameters) {
            Model = new object();
            Page = new MapDisplayVPage();
            captureFromCamera = false;
            parameters = parameters ?? new object[0];
            // A single GeoPosition (with a map type) shows that position. Otherwise the first
            // parameter is a List<GeoPosition> (or MapDisplayParameters), then optionally the map
            // type, the camera flag and a routing type as a fourth item.
            if (parameters.Length >= 1 && parameters[0] is GeoPosition) {
                GeoPosition position = (GeoPosition)parameters[0];
                mapType = parameters.Length > 1 ? (GeoMapType)parameters[1] : default(GeoMapType);
                positions = new List<GeoPosition> { 
                    position
                };
            }
            else {
                var display = parameters.Length > 0 ? parameters[0] as MapDisplayParameters : null;
                List<GeoPosition> addresses = (display != null ? display.Points : (parameters.Length > 0 ? (List<GeoPosition>)parameters[0] : null)) ?? new List<GeoPosition>();
                if (display != null && display.ScreenTitle != null) Title = display.ScreenTitle;
                mapType = parameters.Length > 1 ? (GeoMapType)parameters[1] : default(GeoMapType);
                captureFromCamera = parameters.Length > 2 && (bool)parameters[2];
                // This local shadows the field until it is copied two steps below.
                string routingAddress = null;
                if (parameters.Length == 4) {
                    routingAddress = (string)parameters[3];
                }
                this.routingAddress = routingAddress;
                // Both nav buttons show only for routing without the camera. With fewer
                // parameters they keep the page's defaults.
                Page.NavigationBar.LeftButton.IsVisible = ((routingAddress != null) && (captureFromCamera == false));
                Page.NavigationBar.RightButton.IsVisible = ((routingAddress != null) && (captureFromCamera == false));
                positions = addresses;
            }
        }

        /// <summary>
        /// Initialise UI layout, override to specify UI layout
        /// </summary>
        protected override void InitialisePage() {
            Page.Map.MapType = mapType;
        }

        /// <summary>
        /// called when page resumes
        /// </summary>
        public override void OnResume() {
            // The base is not called. Once IsReady is set, resumes only refresh the nav bar.
            if (IsReady) {
                SetNavBar();
                return;
            }
            hasResumed = true;
            // A camera launch with no positions shows where the device is (its GPS position).
            // When no position comes back, the page navigates back and IsReady is still set below.
            if (captureFromCamera
              && (positions.Count == 0)) {
                if (AppConfig.Geo != null && AppConfig.Geo.HasGPS) {
                    AppConfig.Geo.CaptureLocation(position => {
                        if (position != null) {
                            var r = new List<GeoPosition> { 
                                position
                            };
                            ScreenRun(() => {
                                this.ShowPositions(r);
                            });
                            return;
                        }
                        ScreenRun(() => {
                            AppConfig.Navigation.GoBack();
                        });
                    });
                }
                else {
                    ScreenRun(() => {
                        AppConfig.Navigation.GoBack();
                    });
                }
            }
            else {
                var r = positions;
                // Routing asks the service's maprouting for the way between each position and the
                // next, in the background, then shows the positions and the whole route at once.
                if (routingAddress != null) {
                    System.Threading.Tasks.Task.Run(() => {
                        try {
                            var wayPoints = RequestRoute(this.positions, routingAddress);
                            ScreenRun(() => {
                                ShowPositions(r);
                                ShowRoute(Page.Map, wayPoints);
                            });
                        }
                        catch (Exception e) {
                            // Any error goes back, and the screen gone back to shows the alert.
                            ScreenRun(() => {
                                AppConfig.Navigation.GoBack();
                                AppConfig.Navigation.CurrentPresenter?.ShowAlert(e.Message);
                            });
                        }
                    });
                }
                else {
                    ShowPositions(r);
                }
            }
            IsReady = true;
        }

        /// <summary>
        /// Set Nav bar
        /// </summary>
        protected override void SetNavBar() {
            // With a route on the map, the right button becomes the directions icon at width 50;
            // otherwise it is the forward arrow at 44.
            if (Page.VwMap.FindFirst(a => a is VMapRoute) != null) {
                Page.NavigationBar.RightButton.ImagePath = new [] {
                    "Images/btn_directions2.png", 
                    "", 
                    "ios7-arrow-back", 
                    "ios7-arrow-back", 
                    "ios7-arrow-back"
                };
                Page.NavigationBar.RightButton.Visual.WidthRequest = 50;
            }
            else {
                Page.NavigationBar.RightButton.ImagePath = new [] {
                    "Images/btn_right.png", 
                    "icon-next", 
                    "ios7-arrow-forward", 
                    "ios7-arrow-forward", 
                    "ios7-arrow-forward"
                };
                Page.NavigationBar.RightButton.Visual.WidthRequest = 44;
            }
            base.SetNavBar();
        }

        /// <summary>
        /// Handle nav bar tap
        /// </summary>
        /// <param name="btnIndex"></param>
        protected override void NavBtnTapped(int btnIndex) {
            // Button 2 always means back, whatever is on the map.
            if (btnIndex == 2) {
                NavBackBtnTapped();
                return;
            }
            var route = Page.VwMap.FindFirst(a => a is VMapRoute).Cast<VMapRoute>();
            if (route != null) {
                // Route pins are ordered by each stop's Index (its sequence on the route).
                VMapAnnotationList sortedLocations = new VMapAnnotationList(from h in route.Annotations
                  orderby h.Index
                  select h);
                var pins = sortedLocations.Select(i => i.Position).ToList();
                Querystring staticMap = Page.Map.GetRenderParameters();
                staticMap["scale"] = 2;
                staticMap["zoom"] = Page.Map.GetZoom(Page.Map.Bounds, Page.Map.Radius).ToStringInvariant();
                foreach (var pin in pins) {
                    // Pins are joined with '|' onto whatever the "pins" parameter already holds.
                    staticMap["pins"] = (staticMap["pins"] + "|" + pin.ToLatLonString());
                }
                staticMap["zoom"] = "";
                // Exactly two pins use "ds"; any other count uses "d".
                Context.Map.NavigateTo((pins.Count == 2) ? "ds" : "d", staticMap);
            }
            else if (RouteToDirections) {
                // Without a route, a pending RouteToDirections is cleared, the forward arrow is
                // restored at the width SetNavBar uses, and the route is removed.
                RouteToDirections = false;
                Page.NavigationBar.RightButton.ImagePath = new [] {
                    "Images/btn_right.png", 
                    "icon-next", 
                    "ios7-arrow-forward", 
                    "ios7-arrow-forward", 
                    "ios7-arrow-forward"
                };
                Page.NavigationBar.RightButton.Visual.WidthRequest = 44;
                Page.VwMap.Annotations.RemoveType(typeof(VMapRoute));
                OnRouteChanged?.Invoke(null);
            }
        }

        /// <summary>
        /// The nav bar's right button: directions along the route shown.
        /// </summary>
        protected override void NavigateForward() {
            NavBtnTapped(1);
        }

        /// <summary>
        /// Shows the positions as the map's annotations, the map centred on the first.
        /// </summary>
        public void ShowPositions(List<GeoPosition> r) {
            if (Page.Map.Annotations == null) Page.Map.Annotations = new VDynamicLayout<VMapAnnotation>();
            Page.Map.Annotations.Clear();
            int index = 0;
            foreach (var position in r ?? new List<GeoPosition>()) {
                var annotation = new VMapAnnotation(position) { Index = index++ };
                annotation.Title = new VLabel { Text = position.Title };
                annotation.Subtitle = new VLabel { Text = position.Subtitle };
                Page.Map.Annotations.Add(annotation);
            }
            if (Page.Map.Annotations.Count > 0)
                Page.Map.Center = Page.Map.Annotations[0].Position;
            OnAnnotationsChanged?.Invoke(Page.Map.Annotations);
            SetNavBar();
        }

        /// <summary>
        /// Draws the route's way points on the map, and keeps the route (its stops, the positions
        /// shown) among the map's annotations; the right button then gives directions.
        /// </summary>
        public void ShowRoute(VMapView map, List<GeoPoint> wayPoints) {
            RouteToDirections = wayPoints != null;
            if (map.Annotations != null && wayPoints != null) {
                map.Annotations.Children.RemoveAll(a => a is VMapRoute);
                map.Annotations.Add(new VMapRoute { Annotations = new VMapAnnotationList(map.Annotations.Children.ToList()) });
            }
            if (map.IsAttached && wayPoints != null)
                map.ShowRoute(wayPoints);
            OnRouteChanged?.Invoke(wayPoints);
            SetNavBar();
        }

        /// <summary>
        /// The way along the positions, leg by leg, from the service's map routing (its address a
        /// setting); routeType names the way of travel (MapRouteType), the car's fastest way
        /// when it names none.
        /// </summary>
        public static List<GeoPoint> RequestRoute(List<GeoPosition> points, string routeType) {
            MapRouteType type;
            if (!Enum.TryParse(routeType, true, out type)) type = MapRouteType.CarFastest;
            var wayPoints = new List<GeoPoint>();
            for (int k = 0; k + 1 < points.Count; k++) {
                var url = AppConfig.Settings.ApiServiceUrl + "/mobile/v2/maprouting" + ServiceClient.GetServiceClientParams()
                    + "&RouteType=" + type
                    + "&SourceGeoString=" + Uri.EscapeDataString(points[k].ToLatLonString(','))
                    + "&DestinationGeoString=" + Uri.EscapeDataString(points[k + 1].ToLatLonString(','));
                var leg = ServiceClient.Send<MapRoutingResponse>(ServiceClient.ReqType.Get, url, null);
                if (leg == null || !leg.HasRoute || leg.RouteWayPoints == null)
                    throw new InvalidOperationException("No route found");
                // A leg's first point is the previous leg's last.
                wayPoints.AddRange(wayPoints.Count == 0 ? leg.RouteWayPoints : leg.RouteWayPoints.Skip(1));
            }
            return wayPoints;
        }
    }
}
