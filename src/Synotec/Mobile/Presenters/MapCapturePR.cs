using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Synotec.Common;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Mobile.UI;
using Synotec.Mobile.Presenters.FormWidgets;
using Synotec.Mobile.Abstraction;

namespace Synotec.Mobile.Presenters {
    /// <summary>
    /// Presenter for Geolocation Input Page. Overriden version.
    /// </summary>
    public partial class MapCapturePR : PagePresenterBase<object, MapCaptureVPage> {
        /// <summary>
        /// MapType comes from the second initialise parameter and is applied to the map only once,
        /// in InitialisePage.
        /// </summary>
        private GeoMapType MapType;
        private int CurrentWidgetIndex_Prop;
        /// <summary>
        /// Starts true. It is set true again only when moving on to another widget while a location
        /// provider exists.
        /// </summary>
        private bool FindCurrentLocation_Prop = true;

        public List<GeoPointWidgetPR> GeoWidgets { get; set; }


        public int CurrentWidgetIndex {
            get { return CurrentWidgetIndex_Prop; }
            // Every assignment re-renders the widget and the nav bar, including the += 1 in
            // NavBtnTapped. The setter accepts any value.
            set { CurrentWidgetIndex_Prop = value; SetWidget(CurrentWidgetIndex); SetNavBar(); }
        }
        public bool FindCurrentLocation {
            get { return FindCurrentLocation_Prop; }
            set { FindCurrentLocation_Prop = value; }
        }

        public GeoPointWidgetPR CurrentWidget {
            // Only readable while CurrentWidgetIndex is below GeoWidgets.Count; otherwise the list
            // indexer throws ArgumentOutOfRangeException.
            get { return GeoWidgets[CurrentWidgetIndex]; }
        }

        /// <summary>
        /// Initialise, override
        /// </summary>
        /// <param name="parameters"></param>
        protected override void InitialiseModel(object[] parameters) {
            // The first parameter must be a List<GeoPointWidgetPR>, or the cast throws
            // InvalidCastException. The second parameter is optional, with Street passed as the
            // fallback.
            GeoWidgets = (List<GeoPointWidgetPR>)parameters[0];
            MapType = (GeoMapType)(parameters.Length > 1 ? parameters[1] : (GeoMapType.Standard));

            Model = 
              new object();
            Page = 
              new MapCaptureVPage();
        }

        protected override void InitialisePage() {
            Page.Map.MapType = MapType;
            Page.Map.Annotations = new VDynamicLayout<VMapAnnotation>();

            // Several layout values depend on whether AvailableProvider equals "None". They are
            // evaluated once here, so a provider appearing later doesn't change this layout.
            this.Page.AddControl(Page.VwMapContainer,
              new object[] {
                (false),
                 (Context.Geolocation.AvailableProvider == "None" ? -3 : 0),
                 (false),
                 (0),
                 Page.VwList,
                 (Page.VwList),
                 (0)
           }, true);

            this.Page.AddControl(
              Page.Map, 
              new object[] {
                (false),
                 (Context.Geolocation.AvailableProvider == "None" ? -3 : 0),
                 (false),
                 (0),
                 Page.VwSearch,
                 (Page.VwList),
                   (0)
            }, true);

            this.Page.AddControl(
              Page.VwClickHint,
              new object[] { 
                (true),
            }, true);

            this.Page.AddControl(
              Page.VwListContainer,
              new object[] {
                (false),
                (0),
                (false),
                (Page.VwMapContainer),
                (0),
                (0),
                (0)
              }, true);

            this.Page.AddControl(
              Page.ImgUpArrow, 
              new object[] {
                (true),
                (3),
                (Page.VwLoc),
                (-1),
                (-1),
                (0),
                (0)
              }, true);

            this.Page.AddControl(
              Page.LblMapType,
              new object[] {
                (false),
                (0),
                (Context.Geolocation.AvailableProvider != "None"),
                (-7),
                (0),
                (-1),
                (-1)
              }, true);

            this.Page.AddControl(
              Page.VwMapOptions,
              new object[] {
                (false),
                (0),
                (false),
                (0),
                (0),
                (0),
                (-2)
              }, true);

            this.Page.AddControl(
              Page.BtnAerial, 
              new object[] {
                (true),
                (Context.Geolocation.AvailableProvider != "None"),
                (-7),
                (0),
                (0),
                (0),
                (0)
              }, true);

            this.Page.AddControl(
              Page.BtnHybrid,
              new object[] {
                (true),
                (false),
                (-7),
                (0),
                (0),
                (0),
                (0)
              }, true);

            this.Page.AddControl(
              Page.BtnStreet,
              new object[] {
                (true),
                (false),
                (-7),
                (Page.BtnAerial),
                (0),
                (0),
                (0)
              }, true);

            this.Page.AddControl(
              Page.BtnWeb,
              new object[] {
                (true),
                (false),
                (-7),
                (Page.BtnStreet),
                (0),
                (0),
                (0)
              }, true);

            this.Page.AddControl(
              Page.VwMenu,
              new object[] {
                (false),
                (Context.Geolocation.AvailableProvider == "None" ? -3 : 0),
                (false),
                (0),
                (Page.VwList),
                (Page.VwList),
                (0)
              }, true);

            this.Page.AddControl(
              Page.LblLocation, 
              new object[] {
                (false),
                (Context.Geolocation.AvailableProvider == "None" ? 0 : -1),
                (true),
                (10),
                (0),
                (0),
                (20)
              }, true);

            this.Page.AddControl(
              Page.LblPlace,
              new object[] {
                (false),
                (Context.Geolocation.AvailableProvider == "None" ? 0 : -1),
                (true),
                (2),
                (Page.LblLocation),
                (3),
                (-1)
              }, true);

            this.Page.AddControl(
              Page.VwSearch, 
              new object[] {
                (false),
                (0),
                (false),
                (0),
                (0),
                (0),
                (25)
              }, true);

            this.Page.AddControl(
              Page.ImgHeader, 
              new object[] {
                (true),
                (0),
                (0),
                (0),
                (0),
                (0),
                (0)
              }, true);

            this.Page.AddControl(
              Page.VwLoc, 
              new object[] {
                (false),
                (0),
                (false),
                (0),
                (0),
                (0),
                (Page.VwList)
              }, true);

            // All four map type buttons share one handler.
            Page.BtnStreet.Tapped += v => OnMapTyped_Tapped();
            Page.BtnAerial.Tapped += v => OnMapTyped_Tapped();
            Page.BtnHybrid.Tapped += v => OnMapTyped_Tapped();
            Page.BtnWeb.Tapped += v => OnMapTyped_Tapped();
            Page.LblMapType.Tapped += v => OnMapType_Tapped();
            Page.SelectLocationBtn.Tapped += v => OnMapSelect();
            // Keeps the arrow image in step with the menu's visibility.
            Page.VwMenu.AppearanceChanged += OnMenu_BtnChange;
            // A long press moves the pin there; a searched address moves it to the place found.
            Page.Map.LongPressed = v => MovePin(v.Selected);
            Page.SearchComplete.EditEnded = () => SearchAddress(Page.SearchComplete.Text);
            Page.SearchComplete.Placeholder = AppStrings.Current?.Search;
            Page.SelectLocationBtn.Text = AppStrings.Current?.SaveLocation;
            CurrentWidgetIndex = 0;
        }

        protected override void InitialiseNavBar() {
            // The base version is not called. EditorToNext is set true here whether or not the nav
            // bar view is visible, where the base sets it false.
            Page.NavBar.BackBtn.Visible = false;
            EditorToNext = true;
            // Without a location provider there is no forward button, so widgets can't be advanced
            // through it.
            Page.NavBar.RightBtn0.Visible = Context.Geolocation.AvailableProvider != "None";
            Page.NavBar.RightBtn0.Icon = new string[] { "Images/btn_right.png",
                "icon-next",
                "ios7-arrow-forward",
                "ios7-arrow-forward",
                "ios7-arrow-forward"
            }[0];
            Page.NavBar.RightBtn0.IconTint = Page.NavBar.Title.FontColor;
        }

        protected override void NavBtnTapped(int btnIndex) {
            // While the menu is open, any button other than 2 and 3 confirms the selection.
            // Buttons 2 and 3 always take the else branch, even with the menu open.
            if ((IsOpen(Page.VwMenu) == true)
              && (btnIndex != 3)
              && (btnIndex != 2)) {
                OnMapSelect();
            }
            else {
                if ((btnIndex == 2)
                  || (btnIndex == 3)) {
                    // An invalid widget blocks advancing, and nothing changes.
                    if (this.CurrentWidget.IsValid) {
                        // The pin is placed at the current position before the index moves on.
                        HandleLongPress(Page.Map);
                        this.CurrentWidgetIndex += 1;
                        // FindCurrentLocation is re-armed only when a provider exists and another
                        // widget remains. After the last widget the index equals GeoWidgets.Count
                        // and the flag is left as it is.
                        if ((Context.Geolocation.AvailableProvider != "None")
                          && (CurrentWidgetIndex < GeoWidgets.Count)) {
                            FindCurrentLocation = true;
                        }
                        SetNavBar();
                    }
                }
            }
        }

        private void OnMapTyped_Tapped() {
            // The map control's visibility follows whether the current map is the web view. The
            // menu then follows the map control, and search is hidden whenever the menu is.
            var isWebMap = Page.Map.Equals(Page.VwWeb);
            Page.VwMapControl.ToggleVisibility(isWebMap);
            Page.VwMenu.Visible = IsShown(Page.VwMapControl);
            // This check comes after the copy from the map control, so with no provider the menu
            // stays hidden.
            if (Context.Geolocation.AvailableProvider == "None") {
                Page.VwMenu.Visible = false;
            }
            if (Page.VwMenu.Visible == false) {
                Page.VwSearch.Visible = false;
            }
        }

        /// <summary>
        /// Response to user long pressing the map
        /// </summary>
        public void HandleLongPress(VMapView vmap) {
            // The map centre is the default position. An existing removable pin's position is used
            // instead, but only while that pin is shown.
            var pos = Page.Map.Center;
            // Only removable pins are reused or created, so other annotations are left alone.
            var pin = Page.Map.Annotations.FirstOrDefault(h => IsRemovablePin(h));
            if (pin == null) {
                pin = new VMapAnnotation(pos) {
                    IsRemoveable = true,
                    IsDraggable = true
                };
                Page.VwMap.Annotations.Add(pin);
            }
            else {
                // A hidden pin keeps its old Position and the centre is used instead; the pin is
                // then made visible.
                pos = IsShown(pin) ? pin.Position : pos;
                pin.Visible = true;
            }
            // Picking a point always hides the menu and the search view.
            ScreenRun(() => {
                // The screen may have been left (past the last widget) before this runs.
                if (Page == null) return;
                Page.VwDeleteSingle.ToggleVisibility(Page.VwDeleteSingle.CanDelete || Page.VwClickHint.Visible == false);
                Page.VwClickHint.ToggleVisibility();
                Page.VwMenu.Visible = false;
                Page.VwSearch.Visible = false;
                Page.Map.Annotations.OnChildrenChanged();
            });
            // The point is fixed here, before the background work, so later map movement doesn't
            // change what gets geocoded.
            var point = new GeoPosition(pos.Latitude, pos.Longitude) { Accuracy = AccuracyAt(pos) };
            SetBusy(true, null);
            String placeName = null;
            // placeName is written by the geocoder's answer and read in the delegate run on the
            // screen. The busy popup covers the lookup.
            SelectPoint(point, address => {
                placeName = address == null ? null : address.GetDisplayText(true);
                SetBusy(false, "Loading...");
                ScreenRun(() => {
                    // The screen may have been left while the address was looked up.
                    if (Page == null) return;
                    string location = string.Format(CultureInfo.InvariantCulture, "{0:0.000000}, {1:0.000000} (±{2:0} m)", point.Latitude, point.Longitude, point.Accuracy);
                    Page.LblLocation.Text = location;
                    // A null or empty geocoder result shows as an empty place label.
                    Page.LblPlace.Text = String.IsNullOrEmpty(placeName) ? "" : placeName;
                    Page.SearchComplete.Text = location;
                    SetNavBar();
                });
            });
        }

        private void OnMenu_BtnChange() {
            // The arrow image reflects whether the menu is showing.
            Page.ImgUpArrow.Path = Page.VwMenu.Visible == false
              ? "Images/arrow_up_up.png"
              : "Images/arrow_up_down.png";
        }

        /// <summary>
        /// Handle cleanup
        /// </summary>
        public override void Release() {
            // The web view is used before base.Release(), because the base sets Page to null.
            Page.VwWeb.Detach();
            base.Release();
        }

        /// <summary>
        /// The point the pin marks, with the accuracy of the position fix when the pin is on it
        /// (null until a point is chosen).
        /// </summary>
        public GeoPosition SelectedPosition { get; private set; }

        /// <summary>
        /// The address the geocoder gave for SelectedPosition (null when none came back).
        /// </summary>
        public GeoAddress Address { get; private set; }

        /// <summary>
        /// The answer handed to the geo-point widget: "latitude longitude altitude accuracy" of
        /// the chosen point (null before one is chosen).
        /// </summary>
        public string Answer {
            get {
                var p = SelectedPosition;
                return p == null ? null : string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3}", p.Latitude, p.Longitude, p.Altitude, p.Accuracy);
            }
        }

        /// <summary>
        /// The point becomes the chosen one and its address is asked of the geocoder; once it is
        /// back (null when none was found) it is kept as Address and handed to shown, unless
        /// another point was chosen meanwhile.
        /// </summary>
        public void SelectPoint(GeoPosition point, Action<GeoAddress> shown) {
            SelectedPosition = point;
            Address = null;
            Context.Geocoder.ReverseGeocode(Context, point, address => {
                if (SelectedPosition != point) return;
                Address = address;
                shown(address);
            });
        }

        /// <summary>
        /// The position fix the map was last centred on.
        /// </summary>
        private GeoPosition _fix;

        /// <summary>
        /// Shows the widget at index: its question as the title, and the map centred on its
        /// position, else on the current position while FindCurrentLocation is set. Past the last
        /// widget the screen is left.
        /// </summary>
        private void SetWidget(int index) {
            if (Page == null) return;
            if (index >= GeoWidgets.Count) {
                ExitPage();
                return;
            }
            var widget = GeoWidgets[index];
            Page.WidgetTitle.Text = widget.GetTitle();
            SelectedPosition = null;
            Address = null;
            if (widget.Position != null) {
                CentreOn(widget.Position);
            }
            else if (FindCurrentLocation && Context.Geolocation != null) {
                FindCurrentLocation = false;
                Context.Geolocation.CaptureLocation(p => ScreenRun(() => {
                    if (Page == null || p == null) return;
                    _fix = p;
                    CentreOn(p);
                    HandleLongPress(Page.Map);
                }), 30, widget.Accuracy);
            }
        }

        private void CentreOn(GeoPoint point) {
            Page.Map.Center = new GeoPoint(point.Latitude, point.Longitude);
            // The pin of an earlier widget goes with the centre.
            var pin = Page.Map.Annotations.FirstOrDefault(h => IsRemovablePin(h));
            if (pin != null) pin.Position = Page.Map.Center;
            Page.Map.Annotations.OnChildrenChanged();
        }

        /// <summary>
        /// The fix's accuracy when the point is the fix itself, else none (a point picked by hand).
        /// </summary>
        private double AccuracyAt(GeoPoint point) {
            return _fix != null && _fix.Latitude == point.Latitude && _fix.Longitude == point.Longitude ? _fix.Accuracy : 0;
        }

        /// <summary>
        /// Moves the pin (and the map's centre) to the point and looks up its address.
        /// </summary>
        public void MovePin(GeoPoint point) {
            if (point == null) return;
            CentreOn(point);
            HandleLongPress(Page.Map);
        }

        /// <summary>
        /// Looks the address up and moves the pin to the first place found.
        /// </summary>
        public void SearchAddress(string text) {
            // The search box also shows the chosen point's coordinates; those are not searched.
            if (String.IsNullOrWhiteSpace(text) || text == Page.LblLocation.Text) return;
            SetBusy(true, null);
            Context.Geocoder.Geocode(Context, text, found => {
                SetBusy(false, null);
                ScreenRun(() => {
                    if (Page == null) return;
                    if (found == null || found.Count == 0) {
                        ShowInfoMessage(text + ": " + AppStrings.Current?.NoResults);
                        return;
                    }
                    MovePin(found[0]);
                });
            });
        }

        /// <summary>
        /// Hands the chosen point (and its address) to the current widget as its answer:
        /// "latitude longitude altitude accuracy".
        /// </summary>
        private void OnMapSelect() {
            if (SelectedPosition == null || CurrentWidgetIndex >= GeoWidgets.Count) return;
            CurrentWidget.SetBinaryData(Answer);
            if (Address != null) CurrentWidget.SetAddressData(Address);
            Page.VwMenu.Visible = false;
            SetNavBar();
        }

        /// <summary>
        /// The map type label opens or closes the map type menu, and the address search with it.
        /// </summary>
        private void OnMapType_Tapped() {
            Page.VwMenu.ToggleVisibility();
            Page.VwSearch.Visible = Page.VwMenu.Visible;
        }

        private bool IsRemovablePin(VMapAnnotation annotation) {
            return annotation.IsRemoveable;
        }

        private bool IsOpen(VVisualElement view) {
            return view.Visible;
        }

        private bool IsShown(VVisualElement view) {
            return view.Visible;
        }

        /// <summary>
        /// The right (forward) button: a point chosen is handed back first, then the next widget.
        /// </summary>
        protected override void NavigateForward() {
            OnMapSelect();
            NavBtnTapped(3);
        }

        /// <summary>
        /// Forward shows while a point is chosen for a widget still to be answered.
        /// </summary>
        protected override void SetNavBar() {
            if (Page == null) return;
            Page.NavBar.RightBtn0.Visible = Context.Geolocation.AvailableProvider != "None" && SelectedPosition != null && CurrentWidgetIndex < GeoWidgets.Count;
        }
    }

}
