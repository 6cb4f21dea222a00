using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization.Json;

namespace Synotec.Common.Utils
{
    public static class MappingUtils
    {
        /// <summary>
        /// Bare host, without the per-subdomain prefix used in MAPPING_URL.
        /// </summary>
        public const string MAP_BASE_URL = "https://tile.thunderforest.com";
        /// <summary>
        /// {0} takes one of the _servers subdomains; {1}, {2} and {3} are the tile path segments.
        /// </summary>
        public const string MAPPING_URL = "https://{0}.tile.thunderforest.com/YOUR_STYLE_ID/{1}/{2}/{3}.png?apikey=YOUR_API_KEY";

        /// <summary>
        /// Tile requests can be spread over these three subdomains. GetServerValue's default max of
        /// 3 matches their count.
        /// </summary>
        private static readonly string[] _servers = new[] { "a", "b", "c" };

        private const double KmPerMile = 1.609344;

        /// <summary>
        /// The coarse measure the conversions below use: 111.32 km to one degree of latitude.
        /// </summary>
        private const double KmPerDegree = 111.32;

        public static string OSMTilesProvider
        {
            get => (string)null;
        }

        public static string OSMTilesAttribution
        {
            get => (string)null;
        }

        public static string OSMDirectionsAttribution
        {
            get => (string)null;
        }

        /// <summary>
        /// Fills a tile URL such as MAPPING_URL: {0} the subdomain for the tile, {1} the zoom, {2} x
        /// and {3} y.
        /// </summary>
        public static string GetTileUrl(string url, double x, double y, int zoom = 16)
        {
            return string.Format(CultureInfo.InvariantCulture, url, GetServerValue(x, y, _servers.Length), zoom, x, y);
        }

        /// <summary>
        /// The subdomain a tile is fetched from, so neighbouring tiles spread over the first max
        /// servers: (x + y) mod max picks it.
        /// </summary>
        public static string GetServerValue(double x, double y, int max = 3)
        {
            var count = Math.Max(1, Math.Min(max, _servers.Length));
            var idx = (int)(Math.Abs(Math.Floor(x) + Math.Floor(y)) % count);
            return _servers[idx];
        }

        public static List<LocationIQPlace> Geocode(string query)
        {
            return null;
        }

        public static List<LocationIQPlace> ReverseGeocode(double lat, double lon)
        {
            return null;
        }

        /// <summary>
        /// Get the rough representation of 1 mile converted to number of latitude degrees (coarse measure as 111.32 km = 1 degree latitude)
        /// </summary>
        public static double MilesToLatitudeDegrees(double miles)
        {
            return miles * KmPerMile / KmPerDegree;
        }

        /// <summary>
        /// Get the rough representation of 1 mile converted to number of longitude degrees (coarse measure as degrees depends on latitude)
        /// </summary>
        public static double MilesToLongitudeDegrees(double miles, double atLatitude)
        {
            return miles * KmPerMile / (KmPerDegree * Math.Cos(atLatitude * Math.PI / 180.0));
        }

        /// <summary>
        /// A region centred on the point, minRegionKms across in both directions.
        /// </summary>
        public static MapRegion CalculateRegion(ILatLng point, double minRegionKms)
        {
            return CalculateRegion(new[] { point }, minRegionKms);
        }

        /// <summary>
        /// The smallest region holding every point (the ILatLng items of points), widened to at
        /// least minRegionKms across about its centre; null when there are no points.
        /// </summary>
        public static MapRegion CalculateRegion(IEnumerable points, double minRegionKms)
        {
            var all = points?.OfType<ILatLng>().ToList();
            if (all == null || all.Count == 0)
                return null;
            double minLat = all.Min(p => p.Latitude), maxLat = all.Max(p => p.Latitude);
            double minLon = all.Min(p => p.Longitude), maxLon = all.Max(p => p.Longitude);
            var center = new GeoPoint((minLat + maxLat) / 2, (minLon + maxLon) / 2);
            var minMiles = minRegionKms / KmPerMile;
            var latDelta = Math.Max(maxLat - minLat, MilesToLatitudeDegrees(minMiles));
            var lonDelta = Math.Max(maxLon - minLon, MilesToLongitudeDegrees(minMiles, center.Latitude));
            return new MapRegion
            {
                Center = center,
                TopLeft = new GeoPoint(center.Latitude + latDelta / 2, center.Longitude - lonDelta / 2),
                LatitudeDelta = latDelta,
                LongitudeDelta = lonDelta
            };
        }
    }
}
