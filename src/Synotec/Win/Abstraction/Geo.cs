/*
 * Supplies location on the desktop: while listening, the Windows location watcher forwards each
 * fix to the base class, and StartListening and StopListening add and remove the handler around
 * starting and stopping the watcher. Forward and reverse geocoding send a GET to the settings'
 * geocode address, parse the XML answer and pass the result to the callback through the
 * main-thread helpers. Failures reach the callback as null, except that a reverse-geocode parse
 * failure or a missing address gives placeholder text.
 */
using System;
using System.Device.Location;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using Synotec.Mobile;
using Synotec.Mobile.Abstraction;
using Synotec.Common;
using System.Collections.Generic;
using System.Net.Http;
using Serilog;

namespace Synotec.Win.Abstraction   
{
    public class Geo : GeoBase
    {
        /// <summary>
        /// One watcher serves every start and stop.
        /// </summary>
        readonly GeoCoordinateWatcher _watcher;
        /// <summary>
        /// NaN coordinates until the first fix replaces them.
        /// </summary>
        GeoCoordinate _lastCoord = new GeoCoordinate(Double.NaN, Double.NaN);
        Action<List<GeoPosition>> _currentGeocodeAction;
        Action<GeoAddress> _currentReverseGeocodeAction;

        public Geo()
        {
            _watcher = new GeoCoordinateWatcher();
        }

        protected override void StartListening()
        {
            Log.Debug("Start Geo Watcher.");
            // Each call adds a handler, so calls must alternate with StopListening; two starts in
            // a row forward every fix twice.
            _watcher.PositionChanged += OnPositionChanged;

            _watcher.Start();
        }

        public override void StopListening()
        {
            Log.Debug("Stop Geo Watcher.");
            _watcher.PositionChanged -= OnPositionChanged;

            _watcher.Stop();
        }

        void OnPositionChanged(object sender, GeoPositionChangedEventArgs<GeoCoordinate> e)
        {
            // Each fix goes to OnLocationChanged, which keeps it as LastPosition for the capture;
            // the watcher gives no accuracy, so it is unknown (-1).
            _lastCoord = e.Position.Location;
            OnLocationChanged(new GeoPosition(_lastCoord.Latitude, _lastCoord.Longitude) { Accuracy = -1 });
        }

        public override bool HasMaps { get { return true; } }

        public override bool HasGPS { get { return true; } }

        public override void Geocode(IContext context, string addressText, Action<List<GeoPosition>> callback)
        {
            // Spaces and symbols in the address are escaped, so "1 Main St" becomes
            // q=1%20Main%20St.
            string url = AppConfig.Settings.GeocodeUrl + "/search/?format=xml&q=" + Uri.EscapeDataString(addressText) + "&addressdetails=1";

            var httpClient = new HttpClient();
            var httpTask = httpClient.Get(url);

            // A failed request gives the callback null.
            httpTask.Catch(exc =>
                {
                    LogException("Error requesting geocode data.", exc);
                    InvokeOnMainThread(context, () => callback(null));
                    return;
                });

            httpTask.Then(httpResp =>
                {
                    try
                    {
                        // A parse failure lands in the catch below and also gives null.
                        var geoData = httpResp.ContentString.ToXmlObject<OsmGeoResponse>();
                        
                        // Each match becomes a GeoPosition with just latitude and longitude; no
                        // matches give null, so null means either failure or nothing found.
                        if (geoData.Geocodes.Length > 0)
                            InvokeOnMainThreadAsync(context, () => callback(
                                geoData.Geocodes.Select(gc => new GeoPosition()
                            {
                                Latitude = gc.Latitude,
                                Longitude = gc.Longitude
                            }).ToList()));

                        else
                            InvokeOnMainThread(context, () => callback(null));
                    }
                    catch(Exception exc)
                    {
                        LogException("Error parsing OSM geocode response", exc);
                        InvokeOnMainThread(context, () => callback(null));
                        return;
                    }
                });
        }
        
        public override void ReverseGeocode(IContext context, GeoPosition pos, Action<GeoAddress> callback)
        {
            // Reverse geo-encoding as Nominatim answers it (format=xml), at the geocoding address the
            // settings name.
            string url = AppConfig.Settings.GeocodeUrl + "/reverse?format=xml&lat=" +
                pos.Latitude.ToString(CultureInfo.InvariantCulture) + "&lon=" + pos.Longitude.ToString(CultureInfo.InvariantCulture) + "&addressdetails=1";

            // InvariantCulture keeps a dot as the decimal point in the query, so latitude 51.5 is
            // sent as 51.5 even where the culture writes 51,5.
            var httpClient = new HttpClient();
            var httpTask = httpClient.Get(url);

            // A network failure gives no address, while a parse failure or a missing address gives
            // placeholder text.
            httpTask.Catch(exc =>
            {
                LogException("Error requesting geocode data.", exc);
                InvokeOnMainThread(context, () =>
                    callback(null));
                return;
            });

            httpTask.Then(httpResp =>
            {
                try
                {
                    var geoData = httpResp.ContentString.ToXmlObject<OsmGeoAddressResponse>();

                    // Only ThoroughFare marks the placeholder, so callers who need to tell it from
                    // a real street must check that text.
                    if (geoData.Address != null)
                    {
                        InvokeOnMainThread(context, () => callback(
                            geoData.Address.ToGeoAddress()));
                    }
                    else
                        InvokeOnMainThread(context, () => callback(new GeoAddress {
                            ThoroughFare = "[Reverse Geocode Not Available]" }));
                }
                catch (Exception exc)
                {
                    LogException("Error parsing OSM geocode response", exc);
                    InvokeOnMainThread(context, () => callback(new GeoAddress {
                        ThoroughFare = "[Reverse Geocode Not Available]" }));
                }
            });
        }

        /// <summary>
        /// No GPS data is read from images; callers get null.
        /// </summary>
        public override GeoPosition GetGpsDataFromImage(string filePath)
        {
            return null;
        }
    }
}
