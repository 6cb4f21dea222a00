using System;
using System.Collections.Generic;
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
            MapType = (GeoMapType)parameters.GetIfExist(1, (GeoMapType.Street));

            Model = 
              new object();
            Page = 
              new MapCaptureVPage();
        }

        protected override void InitialisePage() {
            Page.Map.MapType = MapType;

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

            // All four map type buttons share one handler. BtnWeb is hooked through its tap
            // gesture recognizer rather than a Tap event.
            Page.BtnStreet.Tap += OnMapTyped_Tapped;
            Page.BtnAerial.Tap += OnMapTyped_Tapped;
            Page.BtnHybrid.Tap += OnMapTyped_Tapped;
            Page.BtnWeb.SingleTapGestureRecognizer.Tapped += OnMapTyped_Tapped;
            Page.LblMapType.Tap += OnMapType_Tapped;
            Page.SelectLocationBtn.Tap += OnMapSelect;
            // Keeps the arrow image in step with the menu's visibility.
            Page.VwMenu.AppearanceChanged += OnMenu_BtnChange;
        }

        protected override void InitialiseNavBar() {
            // The base version is not called. EditorToNext is set true here whether or not the nav
            // bar view is visible, where the base sets it false.
            Page.NavigationBar.BackButton.IsVisible = false;
            EditorToNext = true;
            // Without a location provider there is no forward button, so widgets can't be advanced
            // through it.
            Page.NavigationBar.RightButton.IsVisible = Context.Geolocation.AvailableProvider != "None";
            Page.NavigationBar.RightButton.ImagePath = new string[] { "Images/btn_right.png",
                "icon-next",
                "ios7-arrow-forward",
                "ios7-arrow-forward",
                "ios7-arrow-forward"
            };
            Page.NavigationBar.RightButton.ImageColor = Page.NavigationBar.BarTextColor;
            Page.NavigationBar.RightButton.AdjustStatusBarAccordingly = true;
            Page.NavigationBar.LeftButton.AdjustStatusBarAccordingly = true;
            Page.NavigationBar.TopPaddingVertical = 20;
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
            var isWebMap = Page.Map.Map.Equals(Page.VwWeb);
            Page.VwMapControl.ToggleVisibility(isWebMap);
            Page.VwMenu.IsVisible = IsShown(Page.VwMapControl);
            // This check comes after the copy from the map control, so with no provider the menu
            // stays hidden.
            if (Context.Geolocation.AvailableProvider == "None") {
                Page.VwMenu.IsVisible = false;
            }
            if (Page.VwMenu.IsVisible == false) {
                Page.VwSearch.IsVisible = false;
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
            var pin = Page.Map.Annotations.FindFirst(h => IsRemovablePin(h));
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
                pin.IsVisible = true;
            }
            // Picking a point always hides the menu and the search view.
            Context.Screen.RunInGui(() => {
                Page.VwDeleteSingle.ToggleVisibility(Page.VwDeleteSingle.CanDelete || Page.VwClickHint.IsVisible == false);
                Page.VwClickHint.ToggleVisibility();
                Page.VwMenu.IsVisible = false;
                Page.VwSearch.IsVisible = false;
            });
            // The point is fixed here, before the background work, so later map movement doesn't
            // change what gets geocoded.
            var point = new GeoPoint(pos);
            SetBusy(true, null);
            String placeName = null;
            // placeName is written by the first delegate and read only in the completion delegate.
            // The busy popup covers the lookup.
            Context.Threading.RunInParallel(() => {
                placeName = Context.Geocoder.GeocodeLocation(point);
            }, () => {
                SetBusy(false, "Loading...");
                Context.Screen.RunInGui(() => {
                    string location = point + ", " + point;
                    Page.LblLocation.Text = location;
                    // A null or empty geocoder result shows as an empty place label.
                    Page.LblPlace.Text = String.IsNullOrEmpty(placeName) ? "" : placeName;
                    Page.SearchComplete.SearchText = location;
                    SetNavBar();
                });
            });
        }

        private void OnMenu_BtnChange() {
            // The arrow image reflects whether the menu is showing.
            Page.ImgUpArrow.ImagePath = Page.VwMenu.IsVisible == false
              ? "Images/arrow_up_up.png"
              : "Images/arrow_up_down.png";
        }

        /// <summary>
        /// Handle cleanup
        /// </summary>
        public override void Release() {
            // The web view is used before base.Release(), because the base sets Page to null.
            Page.VwWeb.Reload();
            base.Release();
        }
    }

}
