using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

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
            return distance / 1609.344f;
        }

        /// <summary>
        /// Null when the text holds no latitude and longitude.
        /// </summary>
        public static GeoPoint ToGeoPoint(this string geoString, char separator = ' ')
        {
            var parts = (geoString ?? "").Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries);
            double lat, lon;
            if (parts.Length < 2 ||
                !double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out lat) ||
                !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out lon))
                return null;
            return new GeoPoint(lat, lon);
        }

        /// <summary>
        /// Null for empty text or text without a latitude and longitude.
        /// </summary>
        public static GeoPosition ToGeoPosition(this string geoString)
        {
            if (GeoPoint.FromDataString(geoString) == null)
                return null;
            return new GeoPosition(geoString);
        }

        public static GeoPosition ToGeoPosition(this RowData item, int headerIdx)
        {
            return item.CellString(headerIdx).ToGeoPosition();
        }

        public static GeoAddress ToGeoAddress(this string geoString)
        {
            return GeoAddress.FromDataString(geoString);
        }

        /// <summary>
        /// The number cut (not rounded) to at most decimalDigits decimals, its integer part padded
        /// with leading zeros to intDigits: 5.678 gives "005.67".
        /// </summary>
        public static string TruncateDouble(double d, int intDigits = 3, int decimalDigits = 2)
        {
            var factor = Math.Pow(10, decimalDigits);
            var cut = Math.Truncate(d * factor) / factor;
            var fmt = new string('0', Math.Max(intDigits, 1)) + (decimalDigits > 0 ? "." + new string('0', decimalDigits) : "");
            return cut.ToString(fmt, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A latitude (type "lat") or longitude (any other type) in degrees, minutes and seconds with
        /// its hemisphere letter: -33.5, "lat" gives 33°30'0.00"S.
        /// </summary>
        public static string FormatGps(double coordVal, string type)
        {
            var isLat = string.Equals(type, "lat", StringComparison.OrdinalIgnoreCase);
            var hemi = isLat ? (coordVal < 0 ? "S" : "N") : (coordVal < 0 ? "W" : "E");
            return ToGeoDMSFormat(Math.Abs(coordVal)) + hemi;
        }

        /// <summary>
        /// The compass point nearest the heading in degrees (0 = North, clockwise); any heading,
        /// negative or past 360, is taken round the circle.
        /// </summary>
        public static GeoDirection GetGeoDirection(double heading)
        {
            var h = ((heading % 360) + 360) % 360;
            return (GeoDirection)((int)Math.Round(h / 45.0) % 8);
        }

        /// <summary>
        /// Degrees, minutes and seconds (2 decimals): 10.5125 gives 10°30'45.00". A negative
        /// coordinate keeps its sign on the degrees.
        /// </summary>
        public static string ToGeoDMSFormat(double coord)
        {
            var abs = Math.Abs(coord);
            var deg = (int)Math.Floor(abs);
            var minFull = (abs - deg) * 60;
            var min = (int)Math.Floor(minFull);
            var sec = (minFull - min) * 60;
            if (Math.Round(sec, 2) >= 60) { sec = 0; min++; }
            if (min >= 60) { min = 0; deg++; }
            return (coord < 0 ? "-" : "") + deg + "°" + min + "'" + sec.ToString("0.00", CultureInfo.InvariantCulture) + "\"";
        }

        /// <summary>
        /// Reads degrees, minutes and seconds (as ToGeoDMSFormat writes them, with or without a
        /// hemisphere letter; S and W give a negative value) or plain decimal degrees. NaN when the
        /// text is neither.
        /// </summary>
        public static double ToGeoDegrees(string dmsString)
        {
            if (string.IsNullOrWhiteSpace(dmsString))
                return double.NaN;
            var m = Regex.Match(dmsString.Trim(), @"^(-?)(\d+(?:\.\d+)?)\s*°\s*(?:(\d+(?:\.\d+)?)\s*'\s*)?(?:(\d+(?:\.\d+)?)\s*""\s*)?([NSEWnsew])?$");
            if (!m.Success)
            {
                double plain;
                return double.TryParse(dmsString.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out plain) ? plain : double.NaN;
            }
            Func<int, double> num = g => m.Groups[g].Success ? double.Parse(m.Groups[g].Value, CultureInfo.InvariantCulture) : 0;
            var val = num(2) + num(3) / 60 + num(4) / 3600;
            var neg = m.Groups[1].Value == "-" || "SsWw".IndexOf(m.Groups[5].Value.Length > 0 ? m.Groups[5].Value[0] : 'x') >= 0;
            return neg ? -val : val;
        }

        /// <summary>
        /// Positions separated by ';' (as a geotrace or geoshape answer holds them); parts that are
        /// not positions are skipped.
        /// </summary>
        public static List<GeoPosition> ToGeoPositionList(this string geopointString)
        {
            return (geopointString ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Trim().ToGeoPosition())
                .Where(p => p != null)
                .ToList();
        }

        public static double DegreeToRadian(this double angle)
        {
            return Math.PI * angle / 180.0;
        }

        public static double RadianToDegree(this double angle)
        {
            return angle * (180.0 / Math.PI);
        }

        /// <summary>
        /// Great-circle (haversine) distance in the given unit.
        /// </summary>
        public static double DistanceTo(this GeoPosition startPoint, GeoPosition endPoint, GeoDistanceUnit dType)
        {
            var radius = dType == GeoDistanceUnit.Miles ? EarthRadiusInMiles : EarthRadiusInKilometers;
            var dLat = (endPoint.Latitude - startPoint.Latitude).DegreeToRadian();
            var dLon = (endPoint.Longitude - startPoint.Longitude).DegreeToRadian();
            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                    Math.Cos(startPoint.Latitude.DegreeToRadian()) * Math.Cos(endPoint.Latitude.DegreeToRadian()) *
                    Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return radius * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        /// <summary>
        /// Initial bearing from start to end in degrees, 0 to 360 clockwise from North.
        /// </summary>
        public static double BearingTo(this GeoPosition startPoint, GeoPosition endPoint)
        {
            var lat1 = startPoint.Latitude.DegreeToRadian();
            var lat2 = endPoint.Latitude.DegreeToRadian();
            var dLon = (endPoint.Longitude - startPoint.Longitude).DegreeToRadian();
            var y = Math.Sin(dLon) * Math.Cos(lat2);
            var x = Math.Cos(lat1) * Math.Sin(lat2) - Math.Sin(lat1) * Math.Cos(lat2) * Math.Cos(dLon);
            return (Math.Atan2(y, x).RadianToDegree() + 360) % 360;
        }

        /// <summary>
        /// Whether the point lies inside the polygon (ray casting over latitude/longitude); false
        /// for fewer than three corners.
        /// </summary>
        public static bool IsInPolygon(this GeoPosition point, List<GeoPosition> poly)
        {
            if (poly == null || poly.Count < 3)
                return false;
            var inside = false;
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
            {
                if ((poly[i].Latitude > point.Latitude) != (poly[j].Latitude > point.Latitude) &&
                    point.Longitude < (poly[j].Longitude - poly[i].Longitude) * (point.Latitude - poly[i].Latitude) /
                        (poly[j].Latitude - poly[i].Latitude) + poly[i].Longitude)
                    inside = !inside;
            }
            return inside;
        }
    }
}
