using System;
using System.Linq;
using System.Globalization;
using System.Collections.Generic;
using System.ServiceModel;
using System.Net;
using System.Text;
using Synotec.Common;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Mobile.UI;


namespace Synotec.Mobile.Presenters {
    /// <summary>
    /// Conctrol for interaction with ViewMap(content page)
    /// </summary>
    public class MapDisplayVPage : VPage {

        /// <summary>
        /// Map View (Control Interface)
        /// </summary>
        public VMapView Map { get; set; }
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
        /// Initialise, override
        /// </summary>
        /// <param name="parameters"></param>
        protected override void InitialiseModel(object[] parameters) {
            Model = new object();
            Page = new MapDisplayVPage();
            captureFromCamera = false;
            // Exactly two parameters means a single GeoPosition and a map type, with no camera and
            // no routing. Any other count expects a List<GeoPosition>, the map type and the camera
            // flag, with an optional routing address as a fourth item; fewer than three throws
            // IndexOutOfRangeException.
            if (parameters.Length == 2) {
                GeoPosition position = (GeoPosition)parameters[0];
                mapType = (GeoMapType)parameters[1];
                positions = new List<GeoPosition> { 
                    position
                };
            }
            else {
                List<GeoPosition> addresses = (List<GeoPosition>)parameters[0];
                mapType = (GeoMapType)parameters[1];
                captureFromCamera = (bool)parameters[2];
                // This local shadows the field until it is copied two steps below.
                string routingAddress = null;
                if (parameters.Length == 4) {
                    routingAddress = (string)parameters[3];
                }
                this.routingAddress = routingAddress;
                // Both nav buttons show only for routing without the camera. With two parameters
                // they keep the page's defaults.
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
            // A camera launch with no positions takes a photo and shows the media item's location.
            // When no path comes back, the page navigates back and IsReady is still set below.
            if (captureFromCamera
              && (positions.Count == 0)) {
                IResampleOperation operation = Context.Screen.Resample(ContentSize.Medium).InBackground().FlipIf(false, false);
                string path = Context.Camera.TakePhoto(new IResampleOperation[] { 
                    operation
                });
                if (path != null) {
                    var mediaItem = Context.Media.AddToMediaLibrary(path, MediaType.Photo);
                    var r = new List<GeoPosition> { 
                        mediaItem.Location
                    };
                    Context.Screen.RunInGui(() => {
                        this.ShowPositions(r);
                    });
                    return;
                }
                Context.Screen.RunInGui(() => {
                    Context.Navigation.Back();
                });
            }
            else {
                var r = positions;
                // Routing sends positions in batches of up to 234 per background call, each batch
                // re-queuing the rest, then posts them all at once. For 500 positions that is 234,
                // 234 and 32: three calls and one post.
                if (routingAddress != null) {
                    r = new List<GeoPosition>();
                    StringBuilder sb = new StringBuilder();
                    Context.Threading.InvokeInBackground(ThreadPool.Balanced, () => {
                        // The caller's culture is copied onto each worker, so positions are
                        // formatted the same way in every batch.
                        CultureInfo info = CrossGlobal.ThreadCulture;
                        // k lives across batches through the closure; i restarts at 0 in each
                        // batch.
                        int k = 0;
                        Action processRow = null;
                        processRow = () => {
                            CrossGlobal.ThreadCulture = info;
                            int i = 0;
                            while ((k < this.positions.Count)
                              && (i < 234)) {
                                r.Add(this.positions[k]);
                                // Each position is followed by ':', so the body is "p1:p2:...:".
                                // Trim() removes only whitespace, so the trailing colon is sent.
                                sb.Append((this.positions[k] + ":"));
                                k += 1;
                                i += 1;
                            }
                            if (k < this.positions.Count) {
                                Context.Threading.InvokeInBackground(ThreadPool.Balanced, processRow);
                            }
                            else {
                                IWebClient httpClient = null;
                                Context.Screen.RunInGui(() => {
                                    httpClient = Context.Http.CreateNew().IfNotSilentThen(new Action<IWebClient>(h => {
                                        h.DisplayAlertOnError = true;
                                        h.DisplayResponseAlertMethod = new Func<IWebClient, WebResponse, WebException, bool>(h.DisplayResponseAlert);
                                        h.CachePath = null;
                                        h.DisplayBusyPopup = true;
                                        if (h.DisplayBusyPopup) {
                                            h.BusyPopupMessage = Page.Title;
                                        }
                                    }));
                                });
                                httpClient.Post(new Uri(Context.Service.BaseUri, ("grid/Routing/" + routingAddress)), sb.ToString().Trim().Encode(), h => {
                                    var routeResult = h.ReadResponseContent();
                                    // Gone-match and unauthorised responses end silently here. Any
                                    // other error goes back and shows the alert.
                                    if (routeResult.StatusCode != ResponseStatusCode.MATCH_GONE_ERROR) {
                                        if (routeResult.StatusCode != ResponseStatusCode.UNAUTHORISED) {
                                            if (routeResult.Error != null) {
                                                Context.Screen.RunInGui(() => {
                                                    Context.Navigation.Back();
                                                    ShowAlert(routeResult.Error);
                                                });
                                            }
                                            else {
                                                // The response data must hold at least two
                                                // ':'-separated points, start then end. Fewer throws
                                                // IndexOutOfRangeException inside the callback.
                                                string[] addrs = routeResult.Data.Split(':');
                                                var routeFrom = new GeoPoint(addrs[0]);
                                                var routeTo = new GeoPoint(addrs[1]);
                                                ScreenRun(() => {
                                                    ShowRoute(Page.Map, routeFrom, routeTo);
                                                });
                                            }
                                        }
                                    }
                                });
                            }
                        };
                        processRow();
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
                // Route pins are ordered by each annotation's integer "Sequence" value before they
                // go into the render parameters.
                VMapAnnotationList sortedLocations = new VMapAnnotationList(from h in route.Annotations
                  orderby h["Sequence"].Cast<int>()
                  select h);
                var pins = sortedLocations.Select(i => i.Position).ToList();
                Querystring staticMap = Page.Map.GetRenderParameters();
                staticMap["scale"] = 2;
                staticMap["zoom"] = Page.Map.GetZoom(Page.Map.Bounds, Page.Map.Radius).ToStringInvariant();
                foreach (var pin in pins) {
                    // Pins are joined with '|' onto whatever the "pins" parameter already holds.
                    staticMap["pins"] = (staticMap["pins"] + "|" + pin);
                }
                staticMap["zoom"] = "";
                // Exactly two pins use "ds"; any other count uses "d".
                Context.Map.NavigateTo((pins.Count == 2) ? "ds" : "d", staticMap);
            }
            else if (RouteToDirections) {
                // Without a route, a pending RouteToDirections is cleared, the forward arrow is
                // restored at the width SetNavBar uses, and route annotations are removed.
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
            }
        }
    }
}
