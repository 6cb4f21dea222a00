using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Data;
using Synotec.Common;
using Synotec.Common.Application;
using Synotec.Common.Application.Application;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile.UI;
using Synotec.Mobile;
using Synotec.Mobile.Logging;
using Synotec.Mobile.Services;
using Synotec.Mobile.Properties;
using Synotec.Mobile.Views.Widgets;
using Dialog = Synotec.Common.Dialog;

namespace Synotec.Mobile.Presenters.FormWidgets
{
    /// <summary>
    /// Captures a GPS position, and optionally an address and map. It can feed lookup results into
    /// following answers.
    /// </summary>
    public class GeoPointWidgetPR : BinaryWidgetPR<GeoPointVWidget>
    {
        protected override void InitialiseView()
        {
            base.InitialiseView();
            // The map is built only when maps are enabled. Its PositionChanged event keeps
            // Position in step with the map.
            View.MapButton.IsVisible = MapsEnabled;
            if (MapsEnabled)
            {
                var location = QuestionData.Screen.Locale.Location;
                var map = ViewFactory.CreateWidget<MapWidget>();
                map.HorizontalAlignment = HorizontalAlignment.Stretch;
                map.VerticalAlignment = VerticalAlignment.Stretch;
                map.MapType = MapType;
                View.MapContainer.Content = map;
                // Resized after it is placed in the container, so it takes the container's size.
                map.Resize();
                map.PositionChanged += (s, e) =>
                {
                    Position = e.Position;
                };
            }
            View.DisplayHorizontal();
            View.AccuracyText.IsVisible = false;
        }

        /// <summary>
        /// Set this field to true to show a map in the GeoPoint question type
        /// (Overridden by (button) populated value to always show)
        /// </summary>
        public bool MapsEnabled { get; set; } = true;

        /// <summary>
        /// Set this property to set a position on the map and display (and return) back to communicator.
        /// </summary>
        public GeoPosition Position { get; set; }

        /// <summary>
        /// Set this property to set an address data in the info panes and display in the Locale (and return)
        /// back to communicator.
        /// </summary>
        public GeoAddress Address { get; set; }

        private void UpdatePositionDisplay()
        {
            // An answer that is not a number under invariant-culture rules leaves the display
            // unchanged.
            if (!float.TryParse(Answer, NumberStyles.Number, CultureInfo.InvariantCulture, out float value))
            {
                return;
            }

            // The parsed value is scaled down by a million, so 45500000 becomes 45.5. Float
            // precision applies.
            View.ApplyValue(Position, Answer.IsString() ? value / 1000000 : 0);

        }

        #region Overrides of BinaryWidgetPR

        protected override bool DisplayHorizontal { get { return AddressEnabled || MapsEnabled; } }

        #endregion

        protected override bool CanClear { get { return true; } }

        public int Accuracy { get; }

        public bool AddressEnabled { get; }

        public bool HideAddress { get; }

        /// <summary>
        /// Falls back to a road map when the screen has no locale.
        /// </summary>
        public GeoMapType MapType { get { return QuestionData.Screen.Locale != null ? QuestionData.Screen.Locale.MapType : GeoMapType.Road; } }


        public void LocationDisplayTapped(object parameter)
        {
            if(ToggleWidget != null)
            {
                ToggleWidget(this, parameter);
            }
        }

        public void MapTapped(object parameter)
        {
           
        }

        /// <summary>
        /// The map, GPS, clear and locate buttons are hidden while locating only when maps are
        /// enabled. Both waits are read from settings as whole seconds.
        /// </summary>
        public void GPSTapped(object parameter)
        {
            if (!IsReadOnly)
            {
                if (MapsEnabled)
                {
                    View.MapButton.IsVisible = false;
                    View.GpsButton.IsVisible = false;
                    View.ClearButton.IsVisible = false;
                    if (AddressEnabled)
                        View.LocateButton.IsVisible = false;
                }
                int gpsCoordinateWait = Settings.Default.GpsCoordinateWaitSeconds;
                int gpsAccuracyWait = Settings.Default.GpsAccuracyWaitSeconds;
                int gpsMaxDistanceAway = QuestionData.Screen.Locale.MaxDistanceAway;
                Logging.Logging.Instance.LogActivity(ActivityType.GpsTapped, widgetId);
                StartLocating();
                ShowModalWidget(new GpsWait(new TimeSpan(0, 0, 0, gpsCoordinateWait, 0),
                                      new TimeSpan(0, 0, 0, gpsAccuracyWait, 0),
                                      QuestionData.Screen.Locale.Location,
                                      gpsMaxDistanceAway),
                                SetLocation);
            }
        }

        private bool hasBeenUpdated;
        private bool shouldUpdateAfterProgress;

        /// <summary>
        /// Called with the located position once the GPS wait widget finishes.
        /// </summary>
        private void SetLocation(GeoPosition position)
        {
            Logging.Logging.Instance.LogActivity(ActivityType.GpsCoordinatesRetrieved, position.ToString());

            // The modal is hidden before any lookup starts, so the progress indicator is the only
            // overlay.
            HideModalWidget();

            Position = position;
            

            // The lookup branch returns early, so the position display and address are not
            // refreshed here.
            if(getQuestion().HasLookupTableCommunicatorAppApi)
            {
                var screenName = getScreenName();
                var pageView = View.Parent as PageView;
 
                var progress = MobileEngine.Instance.ViewModel.OpenProgressIndicator(L10NImpl.Progress_Calculating());
                // When cancelled, the callback skips storing results, closing the indicator and
                // navigating.
                shouldUpdateAfterProgress = true;
                progress.Cancel = () =>
                {
                    shouldUpdateAfterProgress = false;
                };
                // The event-suppression counters go up here and come down on the UI thread before
                // the cancel check, so a cancelled run still restores them.
                ++VObject.DisableEventsCount;
                if (pageView != null) ++pageView.DisableEventsCount;
                Task.Factory.StartNew(() =>
                {
                    // Runs on a background thread. screenName and pageView were captured on the UI
                    // thread beforehand.
                    var centroids = getControl().LookupServer.LookupDetailsTable(screenName, getQuestion().LookupTableCommunicatorAppApi, L10NImpl.CurrentSurveyLanguage, getControl().LookupRows);
                    centroids = CSGeoInfo.Filter(getControl().LookupRows, centroids, Position);

                    Application.Current.Dispatcher.Invoke(delegate
                    {
                        if (pageView != null) --pageView.DisableEventsCount;
                        --VObject.DisableEventsCount;
                        if (shouldUpdateAfterProgress)
                            QuestionData.SetPageValue(Question + InteractColumn, Answer, centroids);
                        else
                            return;
                        MobileEngine.Instance.ViewModel.CloseProgressIndicator(progress);
                        // Navigation and applying the dynamic lookup happen at most once per
                        // presenter. RefreshWidget also reads this flag to keep the buttons
                        // hidden.
                        if (!hasBeenUpdated)
                        {
                            hasBeenUpdated = true;
                            MobileEngine.Instance.NavigateToNextScreen();
                            MobileEngine.Instance.ApplyDynamicLookupResults(centroids);
                        }
                    });
                });
                return;
            }

            UpdatePositionDisplay();

            if (!HideAddress)
            {
                GetLocationAddress();
            }
        }

        /// <summary>
        /// The GPS button is hidden when maps are disabled, and hidden again below when addresses
        /// are disabled. The map, locate and clear buttons are always hidden.
        /// </summary>
        public void AddressTapped(object parameter)
        {
            if (IsReadOnly)
                return;
            if (!MapsEnabled)
                View.GpsButton.IsVisible = false;
            View.MapButton.IsVisible = false;
            View.LocateButton.IsVisible = false;
            View.ClearButton.IsVisible = false;
            if (AddressEnabled)
                MobileEngine.Instance.ViewModel.OpenDialog(L10NImpl.Dialog_Loading(), Address);
            else
                View.GpsButton.IsVisible = false;
            Logging.Logging.Instance.LogActivity(ActivityType.LocateTapped);
            GetLocationAddress();
        }

        /// <summary>
        /// Marshals onto the UI thread at Background priority. With no application, it logs and
        /// drops the result.
        /// </summary>
        public void HandleReverseGeocode(GeoAddress result)
        {
            if (Application.Current == null)
            {
                Logging.Logging.Instance.LogCatastrophe(new Exception("Application.Current == null"));
                return;
            }
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                if (result != null)
                {
                    // Null lines become an empty array. Empty lines are dropped and duplicates
                    // removed in their first order, so "A", "", "B", "B" becomes "A, B". When no
                    // lines remain, FormattedAddress is left as it was.
                    result.AddressLines = result.AddressLines != null ? result.AddressLines.Where(al => al.IsNotEmpty()).Distinct().ToArray() : new string[] {};
                    if (result.AddressLines.Length > 0)
                        result.FormattedAddress = result.AddressLines.Aggregate((s1, s2) => s1 + ", " + s2);
                }
                Address = result;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        #region Overrides of FormWidgetPresenter

        public override void ClearAnswer()
        {
            // Runs before Answer is cleared, so it shows the old answer.
            UpdatePositionDisplay();
            Answer = null;
            View.MapButton.IsVisible = !IsReadOnly && MapsEnabled;
            View.GpsButton.IsVisible = !IsReadOnly;
            View.ClearButton.IsVisible = CanClear;
            if (AddressEnabled)
                View.LocateButton.IsVisible = !IsReadOnly;
        }

        #endregion

        public override IAnswerData GetAnswer()
        {
            return new BinaryVAnswerData
            {
                ColumnIndex = getColumnIndex(),
                Element = Question,
                Mod = InteractColumn,
                Value = Answer
            };
        }

        public override void SetBinaryData(string result)
        {
            Answer = result;
        }

        /// <summary>
        /// Works only when the result has mapped addresses and a lookup database or lookup API
        /// exists.
        /// </summary>
        public void SetAddressData(GeoAddress result)
        {
            if (result != null && result.MappedAddresses != null && (getControl().LookupDatabase != null || getControl().HasLookupApi))
            {
                var lookupAction = getQuestion().HasLookupTableCommunicatorAppApi;
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // Matches each mapped address to the lookup rows by question reference.
                        // The address is repeated once per element when the target's current value
                        // is an array, so an array of three yields three identical results. The
                        // query is deferred and runs when it is enumerated inside the try.
                        var centroids = from mappedAddress in result.MappedAddresses
                                        from p in getControl().LookupRows
                                        where mappedAddress.Name == p.Question.Reference
                                        let array = MobileEngine.Instance.FormController.GetValueObject(p.Target) as Array
                                        let length = array != null ? array.Length : 1
                                        from centroid in Enumerable.Repeat(mappedAddress, length)
                                        select new LookupResult(p.Target, centroid.MappedValue);

                        // The API path filters the matches. The other path resolves them through
                        // the local lookup table.
                        if (lookupAction)
                            centroids = CSGeoInfo.Filter(getControl().LookupRows, centroids.ToList());
                        else
                            centroids = getControl().LookupDatabase.LookupDetailsTable(getControl().LookupTable, getControl().LookupFile, centroids);

                        Application.Current.Dispatcher.Invoke(delegate
                        {
                            // The API path stores the page value and navigates. The other path
                            // writes each target, then refreshes the form once.
                            if (lookupAction)
                            {
                                QuestionData.SetPageValue(this.Question + this.InteractColumn, Answer, centroids);
                                MobileEngine.Instance.NavigateToNextScreen();
                                MobileEngine.Instance.ApplyDynamicLookupResults(centroids);
                            }
                            else
                            {
                                foreach (var centroid in centroids)
                                {
                                    MobileEngine.Instance.FormController.SetValueObject(centroid.Target, centroid.Label);
                                }
                                MobileEngine.Instance.FormController.Refresh();
                            }
                        });
                    }
                    catch (Exception e)
                    {
                        // Exceptions from building or applying the lookup are passed to the form
                        // controller on the background thread.
                        MobileEngine.Instance.FormController.HandleException(e);
                    }
                });
            }
        }

        public override void RefreshWidget(FormElementStateChange changeFlag)
        {
            if (changeFlag == FormElementStateChange.Visibility
                || changeFlag == FormElementStateChange.PageValue
                || changeFlag == FormElementStateChange.All)
            {
                // On a page-value refresh, the GPS, map and locate buttons stay hidden once a
                // lookup has navigated. Other flags show them unless read-only.
                var gpsButtonVisible = (changeFlag != FormElementStateChange.PageValue || !hasBeenUpdated) && !IsReadOnly;
                View.ClearButton.IsVisible = CanClear;
                View.MapButton.IsVisible = gpsButtonVisible && MapsEnabled;
                View.GpsButton.IsVisible = gpsButtonVisible;
                if (AddressEnabled)
                    View.LocateButton.IsVisible = gpsButtonVisible;
                // X is longitude, Y is latitude and Z is accuracy. Position becomes null when the
                // answer holds no point.
                Synotec.Common.Geometry.Point point = TorriTia.Core.Model.Data.ObservationData.ParsePoint(Answer);
                Position = point != null ? new GeoPosition
                {
                    Longitude = (decimal)point.X,
                    Latitude = (decimal)point.Y,
                    Accuracy = (decimal)point.Z,
                    Altitude = (decimal)point.Altitude,
                } : null;
            }
        }
    }
}
