using System.Collections.Generic;

namespace Synotec.Common.Utils
{
    /// <summary>
    /// Coordinate conversion, direction and distance helpers for strings, positions and row data.
    /// </summary>
    public static class GeoUtils
    {
        /// <summary>
        /// The two radii agree within rounding: 3956 miles × 1.609344 ≈ 6366.6 km.
        /// </summary>
        public const double EarthRadiusInMiles = 3956.0;
        public const double EarthRadiusInKilometers = 6367.0;

        /// <summary>
        /// One display name per compass point, spelt exactly as the enum member.
        /// </summary>
        private static readonly Dictionary<GeoDirection, string> DirectionsMap = new Dictionary<GeoDirection, string>()
        {
            { GeoDirection.North, "North" },
            { GeoDirection.NorthEast, "NorthEast" },
            { GeoDirection.East, "East" },
            { GeoDirection.SouthEast, "SouthEast" },
            { GeoDirection.South, "South" },
            { GeoDirection.SouthWest, "SouthWest" },
            { GeoDirection.West, "West" },
            { GeoDirection.NorthWest, "NorthWest" },
        };

        public static float MetersToMiles(float distance)
        {
            return (float)0;
        }

        public static GeoPoint ToGeoPoint(this string geoString, char separator = ' ')
        {
            return null;
        }

        public static GeoPosition ToGeoPosition(this string geoString)
        {
            return null;
        }

        public static GeoPosition ToGeoPosition(this RowData item, int headerIdx)
        {
            return null;
        }

        public static GeoAddress ToGeoAddress(this string geoString)
        {
            return null;
        }

        public static string TruncateDouble(double d, int intDigits = 3, int decimalDigits = 2)
        {
            return null;
        }

        public static string FormatGps(double coordVal, string type)
        {
            return null;
        }

        public static GeoDirection GetGeoDirection(double heading)
        {
            return default(GeoDirection);
        }

        public static string ToGeoDMSFormat(double coord)
        {
            return null;
        }

        public static double ToGeoDegrees(string dmsString)
        {
            return (double)0;
        }

        public static List<GeoPosition> ToGeoPositionList(this string geopointString)
        {
            return null;
        }

        public static double DegreeToRadian(this double angle)
        {
            return (double)0;
        }

        public static double RadianToDegree(this double angle)
        {
            return (double)0;
        }

        public static double DistanceTo(this GeoPosition startPoint, GeoPosition endPoint, GeoDistanceUnit dType)
        {
            return (double)0;
        }

        public static double BearingTo(this GeoPosition startPoint, GeoPosition endPoint)
        {
            return (double)0;
        }

        public static bool IsInPolygon(this GeoPosition point, List<GeoPosition> poly)
        {
            return true;
        }
    }
}
