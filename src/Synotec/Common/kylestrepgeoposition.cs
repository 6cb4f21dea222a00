using System;
using System.Globalization;
using System.Linq;
using System.Web;

namespace Synotec.Common
{
    /// <summary>
    /// The parameterless constructor leaves Latitude and Longitude at 0, which is also a valid
    /// coordinate.
    /// </summary>
    public class GeoPoint : ILatLng
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public GeoPoint()
        {

        }

        public GeoPoint(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        /// <summary>
        /// Reads "lat lon" (space- or comma-separated, invariant numbers); anything after the
        /// longitude is ignored.
        /// </summary>
        public GeoPoint(string geoString)
        {
            var parts = Utils.CatalogueList.Parse(geoString);
            Latitude = ParsePart(parts, 0);
            Longitude = ParsePart(parts, 1);
        }

        public string ToLatLonString(char separator = ' ')
        {
            return Latitude.ToString(CultureInfo.InvariantCulture) + separator + Longitude.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Null when the text holds no latitude and longitude.
        /// </summary>
        public static GeoPoint FromDataString(string geoString)
        {
            var point = new GeoPoint(geoString);
            return double.IsNaN(point.Latitude) || double.IsNaN(point.Longitude) ? null : point;
        }

        /// <summary>
        /// The number at idx, or NaN when it is missing or not a number.
        /// </summary>
        internal static double ParsePart(string[] parts, int idx)
        {
            double val;
            return idx < parts.Length && double.TryParse(parts[idx], NumberStyles.Float, CultureInfo.InvariantCulture, out val) ? val : double.NaN;
        }
    }

    public class GeoPosition : GeoPoint
    {
        public double Altitude { get; set; }
        public double Accuracy { get; set; }
        public double Heading { get; set; }
        public double Speed { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        /// <summary>
        /// Nullable, so a position with no recorded time stays distinct from one stamped
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? Timestamp { get; set; }

        public GeoPosition()
        {
        }

        public GeoPosition(double latitude, double longitude) : base(latitude, longitude)
        {
        }

        /// <summary>
        /// Reads a position as a form answer stores it: "lat lon altitude accuracy", the last two
        /// optional (0 when missing).
        /// </summary>
        public GeoPosition(string geoString) : base(geoString)
        {
            var parts = Utils.CatalogueList.Parse(geoString);
            Altitude = parts.Length > 2 ? ParsePart(parts, 2) : 0;
            Accuracy = parts.Length > 3 ? ParsePart(parts, 3) : 0;
        }

        /// <summary>
        /// The position as a form answer stores it and as formulas see it.
        /// </summary>
        public string Geometry
        {
            get { return ToDataString(); }
        }

        /// <summary>
        /// "lat lon altitude accuracy" in invariant numbers; the constructor taking a string reads it back.
        /// </summary>
        public string ToDataString()
        {
            return ToLatLonString() + " " + Altitude.ToString(CultureInfo.InvariantCulture) + " " + Accuracy.ToString(CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return ToDataString();
        }

        /// <summary>
        /// Latitude and longitude to 6 places, then (unless latlngOnly) the accuracy in metres, or in
        /// feet for imperial; on one line when wide, else one part a line.
        /// </summary>
        public string GetDisplayText(bool isWide, Utils.MeasurementType measurementType, bool latlngOnly = false)
        {
            var sep = isWide ? ", " : Environment.NewLine;
            var text = "Lat: " + Latitude.ToString("0.000000", CultureInfo.InvariantCulture) + sep +
                       "Lon: " + Longitude.ToString("0.000000", CultureInfo.InvariantCulture);
            if (latlngOnly)
                return text;
            var acc = measurementType == Utils.MeasurementType.Imperial
                ? Utils.SharedUtils.MeterToFoot(Accuracy) + " ft"
                : Math.Round(Accuracy).ToString(CultureInfo.InvariantCulture) + " m";
            return text + sep + "Accuracy: " + acc;
        }

    }

    /// <summary>
    /// Every part is a plain string that stays null unless it is set.
    /// </summary>
    public class GeoAddress
    {
        public string SubThoroughFare { get; set; }
        public string ThoroughFare { get; set; }
        public string Locality { get; set; }
        public string SubAdminArea { get; set; }
        public string AdminArea { get; set; }
        public string PostalCode { get; set; }
        public string CountryISO { get; set; }

        /// <summary>
        /// Reads the text ToDataString writes; null for empty text. Missing or empty parts stay null.
        /// </summary>
        public static GeoAddress FromDataString(string geoString)
        {
            if (string.IsNullOrEmpty(geoString))
                return null;
            var parts = geoString.Split('|');
            Func<int, string> part = i => i < parts.Length && parts[i].Length > 0 ? parts[i] : null;
            return new GeoAddress
            {
                SubThoroughFare = part(0),
                ThoroughFare = part(1),
                Locality = part(2),
                SubAdminArea = part(3),
                AdminArea = part(4),
                PostalCode = part(5),
                CountryISO = part(6)
            };
        }

        /// <summary>
        /// The parts in declaration order separated by '|', a null part as empty text.
        /// </summary>
        public string ToDataString()
        {
            return string.Join("|", SubThoroughFare, ThoroughFare, Locality, SubAdminArea, AdminArea, PostalCode, CountryISO);
        }

        /// <summary>
        /// Street (number and name), locality, area, post code and country, leaving out empty parts;
        /// on one line separated by ", " when wide, else one a line.
        /// </summary>
        public string GetDisplayText(bool isWide)
        {
            var street = string.Join(" ", new[] { SubThoroughFare, ThoroughFare }.Where(p => !string.IsNullOrEmpty(p)));
            var area = string.Join(" ", new[] { AdminArea, PostalCode }.Where(p => !string.IsNullOrEmpty(p)));
            var lines = new[] { street, Locality, SubAdminArea, area, CountryISO }.Where(p => !string.IsNullOrEmpty(p));
            return string.Join(isWide ? ", " : Environment.NewLine, lines);
        }

    }

}
