using System;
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

        }

        public string ToLatLonString(char separator = ' ')
        {
            return null;
        }

        public static GeoPoint FromDataString(string geoString)
        {
            return null;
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

        public string ToDataString()
        {
            return null;
        }

        public string GetDisplayText(bool isWide, Utils.MeasurementType measurementType, bool latlngOnly = false)
        {
            return null;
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

        public static GeoAddress FromDataString(string geoString)
        {
            return null;
        }

        public string ToDataString()
        {
            return null;
        }

        public string GetDisplayText(bool isWide)
        {
            return null;
        }

    }

}
