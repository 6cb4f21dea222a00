using System.Collections;
using System.Collections.Generic;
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

        public static string GetTileUrl(string url, double x, double y, int zoom = 16)
        {
            return null;
        }

        public static string GetServerValue(double x, double y, int max = 3)
        {
            return null;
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
            return (double)0;
        }

        /// <summary>
        /// Get the rough representation of 1 mile converted to number of longitude degrees (coarse measure as degrees depends on latitude)
        /// </summary>
        public static double MilesToLongitudeDegrees(double miles, double atLatitude)
        {
            return (double)0;
        }

        public static MapRegion CalculateRegion(ILatLng point, double minRegionKms)
        {
            return null;
        }

        public static MapRegion CalculateRegion(IEnumerable points, double minRegionKms)
        {
            return null;
        }
    }
}
