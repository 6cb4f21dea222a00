using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Data;
using Synotec.Common;
using Synotec.Mobile.Abstraction;
using Synotec.Mobile.UI;
using Synotec.Mobile;
using Synotec.Mobile.Logging;

namespace Synotec.Mobile.Presenters.FormWidgets
{
    /// <summary>
    /// Captures a GPS position, and optionally an address and map. The answer is "latitude
    /// longitude altitude accuracy".
    /// </summary>
    public class GeoPointWidgetPR : BinaryWidgetPR<GeoPointVWidget>
    {
        protected override void InitialiseView()
        {
            base.InitialiseView();
            View.LocationDisplay = new VLabel { Tapped = LocationDisplayTapped };
            View.GPSBtn = new VButton { Text = AppStrings.Current?.GetLocation, Tapped = GPSTapped };
            View.MapBtn = new VButton { Text = AppStrings.Current?.GetMapLocation, Tapped = MapTapped };
            View.AddressBtn = new VButton { Text = AppStrings.Current?.FindAddress, Tapped = AddressTapped };
            View.Children.Add(View.LocationDisplay);
            View.Children.Add(View.GPSBtn);
            View.Children.Add(View.MapBtn);
            View.Children.Add(View.AddressBtn);
            // The map button shows only when maps are enabled; the map itself is the map capture
            // screen.
            View.MapBtn.Visible = MapsEnabled;
            Answer = Element.AnswerValue?.GetDisplayText();
            RefreshWidget(FormElementStateChange.All);
            UpdatePositionDisplay();
        }

        /// <summary>
        /// Set this field to true to show a map in the GeoPoint question type
        /// (Overridden by (button) populated value to always show)
        /// </summary>
        public bool MapsEnabled { get; set; } = AppConfig.Geo == null || AppConfig.Geo.HasMaps;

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
            // No position shows nothing; otherwise latitude, longitude and accuracy, and the
            // address when one was found.
            if (Position == null)
            {
                View.LocationDisplay.Text = "";
                return;
            }

            View.LocationDisplay.Text = string.Format(CultureInfo.InvariantCulture, "{0:0.000000}, {1:0.000000} (±{2:0} m)", Position.Latitude, Position.Longitude, Position.Accuracy)
                + (Address == null ? "" : Environment.NewLine + Address.GetDisplayText(true));
        }

        #region Overrides of BinaryWidgetPR

        protected override bool DisplayHorizontal { get { return AddressEnabled || MapsEnabled; } }

        #endregion

        protected override bool CanClear { get { return true; } }

        /// <summary>
        /// The accuracy a GPS fix must reach, in metres: the question's "accuracy" property, else 5.
        /// </summary>
        public int Accuracy { get { int a; return int.TryParse(Element.FormElement?.GetProperty("accuracy"), out a) ? a : 5; } }

        public bool AddressEnabled { get { return !HideAddress && AppConfig.Geo != null; } }

        public bool HideAddress { get { return Appearance.Contains("no-address"); } }

        /// <summary>
        /// A satellite map when the question's appearance asks for one, else a standard map.
        /// </summary>
        public GeoMapType MapType { get { return Appearance.Contains("satellite") ? GeoMapType.Satellite : GeoMapType.Standard; } }

        /// <summary>
        /// A position has been captured: the map capture screen moves on to the next point.
        /// </summary>
        public bool IsValid { get { return Position != null; } }

        public void LocationDisplayTapped(object parameter)
        {
            // Shows the captured point on the map.
            if (Position != null)
                AppConfig.Navigation.Navigate(AppView.MapDisplay, new object[] { new List<GeoPosition> { Position } });
        }

        /// <summary>
        /// The point is picked on the map capture screen, which hands it back through
        /// SetBinaryData.
        /// </summary>
        public void MapTapped(object parameter)
        {
            if (IsReadOnly)
                return;
            IsWaitingForData = true;
            AppConfig.Navigation.Navigate(AppView.MapCapture, new object[] { new List<GeoPointWidgetPR> { this }, MapType });
        }

        /// <summary>
        /// The map, GPS, clear and locate buttons are hidden while locating only when maps are
        /// enabled; they come back when the fix is in or the wait ends.
        /// </summary>
        public void GPSTapped(object parameter)
        {
            if (!IsReadOnly && AppConfig.Geo != null)
            {
                if (MapsEnabled)
                {
                    View.MapBtn.Visible = false;
                    View.GPSBtn.Visible = false;
                    View.ClearBtn.Visible = false;
                    if (AddressEnabled)
                        View.AddressBtn.Visible = false;
                }
                Logging.Logging.Instance.LogActivity(ActivityType.GpsTapped, Question.Reference);
                AppConfig.Geo.CaptureLocation(p => Parent.ScreenRun(() => SetLocation(p)), 30, Accuracy);
            }
        }

        /// <summary>
        /// Called with the located position once the GPS wait finishes (null when none came).
        /// </summary>
        private void SetLocation(GeoPosition position)
        {
            RefreshWidget(FormElementStateChange.All);
            if (position == null)
                return;
            Logging.Logging.Instance.LogActivity(ActivityType.GpsCoordinatesRetrieved, position.ToString());

            Position = position;
            Answer = string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3}", position.Latitude, position.Longitude, position.Altitude, position.Accuracy);
            SaveAnswer();

            UpdatePositionDisplay();

            if (!HideAddress)
            {
                GetLocationAddress();
            }
        }

        /// <summary>
        /// The GPS button is hidden when maps are disabled. The map, locate and clear buttons are
        /// hidden until the address comes back.
        /// </summary>
        public void AddressTapped(object parameter)
        {
            if (IsReadOnly)
                return;
            if (!MapsEnabled)
                View.GPSBtn.Visible = false;
            View.MapBtn.Visible = false;
            View.AddressBtn.Visible = false;
            View.ClearBtn.Visible = false;
            Logging.Logging.Instance.LogActivity(ActivityType.LocateTapped);
            GetLocationAddress();
        }

        /// <summary>
        /// The address of the position, looked up through the geocoder.
        /// </summary>
        private void GetLocationAddress()
        {
            if (Position == null || AppConfig.Geo == null)
            {
                RefreshWidget(FormElementStateChange.All);
                return;
            }
            AppConfig.Geo.ReverseGeocode(Parent.Context, Position, HandleReverseGeocode);
        }

        /// <summary>
        /// Marshals onto the screen's thread, where the address is shown.
        /// </summary>
        public void HandleReverseGeocode(GeoAddress result)
        {
            Parent.ScreenRun(() =>
            {
                Address = result;
                UpdatePositionDisplay();
                RefreshWidget(FormElementStateChange.All);
            });
        }

        #region Overrides of FormWidgetPresenter

        public override void ClearAnswer()
        {
            Position = null;
            Address = null;
            UpdatePositionDisplay();
            base.ClearAnswer();
            View.MapBtn.Visible = !IsReadOnly && MapsEnabled;
            View.GPSBtn.Visible = !IsReadOnly;
            View.ClearBtn.Visible = CanClear;
            if (AddressEnabled)
                View.AddressBtn.Visible = !IsReadOnly;
        }

        #endregion

        public override IAnswerData GetAnswer()
        {
            if (Answer == null)
                return null;
            return new BinaryVAnswerData
            {
                ColumnIndex = getColumnIndex(),
                Element = Question,
                Mod = InteractColumn,
                Value = Answer
            };
        }

        /// <summary>
        /// A point from the map capture screen: "latitude longitude altitude accuracy".
        /// </summary>
        public override void SetBinaryData(string result)
        {
            IsWaitingForData = false;
            Answer = result;
            Position = new FormAnswer { Type = FormElementType.GeoPoint, Value = result }.GetGeoPosition();
            SaveAnswer();
            UpdatePositionDisplay();
        }

        public void SetAddressData(GeoAddress result)
        {
            Address = result;
            UpdatePositionDisplay();
        }

        public override void RefreshWidget(FormElementStateChange changeFlag)
        {
            if (changeFlag == FormElementStateChange.Visibility
                || changeFlag == FormElementStateChange.PageValue
                || changeFlag == FormElementStateChange.All)
            {
                // The GPS, map and locate buttons show unless read-only.
                var gpsButtonVisible = !IsReadOnly;
                View.ClearBtn.Visible = CanClear && Answer != null && !IsReadOnly;
                View.MapBtn.Visible = gpsButtonVisible && MapsEnabled;
                View.GPSBtn.Visible = gpsButtonVisible;
                View.AddressBtn.Visible = AddressEnabled && gpsButtonVisible && Position != null;
                // Position becomes null when the answer holds no point.
                Position = Answer == null ? null : new FormAnswer { Type = FormElementType.GeoPoint, Value = Answer }.GetGeoPosition();
            }
        }
    }
}
