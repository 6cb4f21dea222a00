using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Synotec.Common;
using Synotec.Mobile.Models;

namespace Synotec.Mobile.Abstraction {

    /// <summary>
    /// Represents the Geography (maps and GPS) service
    /// </summary>
    /// <seealso cref="Synotec.Mobile.Abstraction.NamedServices.IGeoService" />
    public abstract partial class GeoBase {


        #region "  Abstraction members  "

        /// <summary>
        /// Gets a value indicating whether this device has maps.
        /// </summary>		
        /// <value><c>true</c> if this instance has maps; otherwise, <c>false</c>.</value>		
        public abstract bool HasMaps { get; }

        /// <summary>
        /// Gets a value indicating whether this instance has GPS.
        /// </summary>		
        /// <value><c>true</c> if this instance has GPS; otherwise, <c>false</c>.</value>		
        public abstract bool HasGPS { get; }

        public abstract GeoPosition GetGpsDataFromImage(string filePath);

        public abstract void Geocode(IContext context, string addressText, Action<List<GeoPosition>> callback);

        public abstract void ReverseGeocode(IContext context, GeoPosition pos, Action<GeoAddress> callback);

        /// <summary>		
        /// Starts listening for each the configured number of seconds (default 3) or until the		
        /// on position change occurs		
        /// </summary>		
        protected abstract void StartListening();

        #endregion

        /// <summary>
        /// Seconds between warm-up checks. Fast acquisition shortens this to 1.
        /// </summary>
        public const int WARMUPSECS = 3;

        /// <summary>
        /// Recomputed by every CaptureLocation call.
        /// </summary>
        public int UPDATEWAITSECS;

        protected Action<GeoPosition> _capturedCallback;

        private Timer _warmupTimer;
        private Timer _updateTimer;
        private int _timeoutSecs;

        /// <summary>
        /// The text shown while a location is captured.
        /// </summary>
        public const string BUSY_LOCATION_TITLE = "Getting location...";

        /// <summary>
        /// "None" when the device has no GPS.
        /// </summary>
        public string AvailableProvider => HasGPS ? "GPS" : "None";

        /// <summary>
        /// Each tick of the warm-up or update timer: the capture ends once a reading is as accurate
        /// as asked (or of unknown accuracy), or once the timeout has passed.
        /// </summary>
        private void GeoServiceBase_Elapsed(object sender, ElapsedEventArgs e) {
            if(!IsCapturing) {
                (sender as Timer)?.Stop();
                return;
            }
            var timedOut = (DateTime.Now - StartTime).TotalSeconds >= _timeoutSecs;
            if(timedOut || (LastPosition != null && (LastPosition.Accuracy == -1 || LastPosition.Accuracy <= DesiredAccuracy))) {
                _warmupTimer?.Stop();
                _updateTimer?.Stop();
                RaiseLocationCapturedAndStop();
            }
        }

        protected void LogException(string message, Exception e) {
            AppConfig.Logger?.Error(message, e);
        }

        /// <summary>
        /// Runs the action on the UI thread of the given context (at once when there is none).
        /// </summary>
        protected void InvokeOnMainThread(IContext context, Action action) {
            if(context == null)
                action();
            else
                context.QueueOnUiThread(action);
        }

        protected void InvokeOnMainThreadAsync(IContext context, Action action) {
            InvokeOnMainThread(context, action);
        }

        /// <summary>
        /// Keeps the last position in the app's stored values under the given key.
        /// </summary>
        private void SaveLastPosition(string key) {
            if(AppConfig.GlobalValues == null || LastPosition == null)
                return;
            AppConfig.GlobalValues[key] = ServiceStack.Text.TypeSerializer.SerializeToString(LastPosition);
            AppConfig.GlobalValues.Save();
        }

        GeoPosition _lastPosition;

        /// <summary>		
        /// Gets or sets the last position.		
        /// </summary>		
        /// <value>The last position.</value>		
        public GeoPosition LastPosition {
            get { return _lastPosition; }
            set { _lastPosition = value; }
        }

        /// <summary>		
        /// Gets a value indicating whether this instance is capturing.		
        /// </summary>		
        /// <value><c>true</c> if this instance is capturing; otherwise, <c>false</c>.</value>		
        public bool IsCapturing { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [fast aquisition].
        /// </summary>
        /// <value><c>true</c> if [fast aquisition]; otherwise, <c>false</c>.</value>
        public bool FastAcquisition { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is heading.
        /// </summary>
        /// <value><c>true</c> if this instance is heading; otherwise, <c>false</c>.</value>
        public bool IsHeading { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [update busy with progress].
        /// </summary>
        /// <value><c>true</c> if [update busy with progress]; otherwise, <c>false</c>.</value>
        public bool UpdateBusyWithProgress { get; set; }

        /// <summary>
        /// Gets or sets the desired accuracy.
        /// </summary>
        /// <value>The desired accuracy.</value>
        public int DesiredAccuracy { get; set; }

        /// <summary>
        /// The time the reading started
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>		
        /// Gets the current position provided very accuracy and heading options are set.		
        /// </summary>		
        /// <param name="callback">The callback.</param>		
        /// <param name="timeoutSecs">The timeout in seconds.</param>		
        /// <param name="accuracyInMetres">The accuracy in metres.</param>		
        /// <param name="includeHeading">if set to <c>true</c> [include heading].</param>		
        /// <param name="updateBusyWithProgress">if set to <c>true</c> [update busy with progress].</param>		
        public void CaptureLocation(Action<GeoPosition> callback, int timeoutSecs = 30, int accuracyInMetres = 5,
            bool includeHeading = false, bool updateBusyWithProgress = false, bool fastAcquisition = false) {

            // Must be set before anything else, because RaiseLocationCapturedAndStop only fires
            // while this is true.
            IsCapturing = true; // the wait handle
            StartTime = DateTime.Now;
            _capturedCallback = callback;
            IsHeading = includeHeading;
            UpdateBusyWithProgress = updateBusyWithProgress;
            // Ten percent of the timeout, held to one second. For example, 30 gives 3, which is
            // capped to 1, and 5 gives 0, which is raised to 1.
            UPDATEWAITSECS = (int)(timeoutSecs * .10);
            if(UPDATEWAITSECS > 1) {
                UPDATEWAITSECS = 1;
            }
            else if(UPDATEWAITSECS < .10) {
                UPDATEWAITSECS = 1;
            }

            DesiredAccuracy = accuracyInMetres;
            FastAcquisition = fastAcquisition;
            _timeoutSecs = timeoutSecs;

            // Starts before the timers so readings collect during the warm-up.
            StartListening();

            int _warmup = WARMUPSECS;
            if(FastAcquisition)
                _warmup = 1;

            // Heading captures skip the on-screen prompt and start the warm-up timer at once.
            if(IsHeading == false) {
                var pr = AppConfig.Navigation?.CurrentPresenter;
                if(pr == null) {
                    // we're not displaying any screen, so we can't show a prompt for the location.
                    // in this case we'll fallback to the old way of capturing.
                    _warmupTimer = new Timer { Interval = (_warmup * 1000), AutoReset = true };
                    _warmupTimer.Elapsed += GeoServiceBase_Elapsed;
                    _warmupTimer.Start();
                }
                else {
                    // With a screen showing, the location message is shown as the warm-up begins.
                    pr.ShowInfoMessage(BUSY_LOCATION_TITLE);
                    _warmupTimer = new Timer { Interval = (_warmup * 1000), AutoReset = true };
                    _warmupTimer.Elapsed += GeoServiceBase_Elapsed;
                    _warmupTimer.Start();
                }
            }
            else {
                _warmupTimer = new Timer { Interval = (_warmup * 1000), AutoReset = true };
                _warmupTimer.Elapsed += GeoServiceBase_Elapsed;
                _warmupTimer.Start();
            }


            _updateTimer = new Timer { Interval = UPDATEWAITSECS * 1000, AutoReset = false };
            _updateTimer.Elapsed += GeoServiceBase_Elapsed;
            var pr2 = AppConfig.Navigation?.CurrentPresenter;
            // The update timer starts only when no screen is showing; otherwise the busy
            // information display is shown instead.
            if(pr2 != null) {
                pr2.SetBusy(this.UpdateBusyWithProgress, BUSY_LOCATION_TITLE);
            }
            else {
                _updateTimer.Start();
            }
        }

        /// <summary>
        /// Called from library conditionally as fits the situation. This allows deep-control of the location gathering process.
        /// </summary>
        /// <param name="position">The position.</param>
        public void OnLocationChanged(GeoPosition position) {
            // wire up to local 
            if(LastPosition != null) {
                // The first reading is always taken. After that, a reading replaces the last one
                // only if the previous accuracy is unknown (-1), the new reading is more accurate,
                // or the two accuracies differ by less than 3. For example, 8 against 10 and 4
                // against 10 are both taken.
                if(LastPosition.Accuracy == -1 ||
                    (position.Accuracy >= 0 && position.Accuracy < LastPosition.Accuracy) ||
                    Math.Abs(position.Accuracy - LastPosition.Accuracy) < 3) {
                    LastPosition = position;
                }
            }
            else {
                LastPosition = position;
            }
        }

        /// <summary>		
        /// Called from library if heading is supported and changes (requires start listening)		
        /// </summary>		
        /// <param name="headingTN">The heading tn.</param>		
        public void OnHeadingChanged(double headingTN) {
            // wire up to local 
            if(LastPosition != null) {
                // Heading is applied only when accuracy is unknown or DesiredAccuracy is no more
                // than the last accuracy. For example, a desired accuracy of 5 with a last
                // accuracy of 8 applies it, while a last accuracy of 3 does not.
                if(LastPosition.Accuracy == -1 ||
                    DesiredAccuracy <= LastPosition.Accuracy) {
                    LastPosition.Heading = headingTN;
                }
            }
        }

        /// <summary>		
        /// Sets the last position permanently outside of the app life cycle		
        /// </summary>		
        /// <param name="p0">The p0.</param>		
        public void SetLastPosition(GeoPosition p0) {
            LastPosition = p0;
            // Stored under the runtime type name, so a subclass saves under its own name.
            SaveLastPosition(this.GetType().Name);
        }

        /// <summary>		
        /// Stops listening.		
        /// </summary>		
        public virtual void StopListening() {
            IsCapturing = false;
            Console.WriteLine("GeoBase Stopped Listening");

            // Busy is stopped only if this capture asked to show progress.
            var pr = AppConfig.Navigation?.CurrentPresenter;
            if(pr != null && pr.IsBusy && UpdateBusyWithProgress) {
                pr.SetBusy(false, null);
            }
        }

        public void RaiseLocationCapturedAndStop()
        {
            if(IsCapturing) {
                // Cleared before the callback, so a second timer tick or a re-entrant call cannot
                // deliver the result twice.
                IsCapturing = false; // just raise once              

                if(_capturedCallback != null)
                {
                    // LastPosition may still be null if no reading arrived.
                    _capturedCallback(LastPosition);
                }

                StopListening();
            }
        }

        public virtual void OnAppExit() {
            // Always saved under the key "GeoBase", whatever the subclass.
            SaveLastPosition(nameof(GeoBase));
        }

        /// <summary>		
        /// Waits for capture to happen		
        /// </summary>		
        public void WaitForCapture() {
            while(true) {
                if(IsCapturing == false)
                    break;
            }
        }
    }
}
