using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Synotec.Common;

namespace Synotec.Win.Abstraction
{
    /// <summary>
    /// A geocoding search answer in Nominatim's XML shape: &lt;searchresults&gt; with one
    /// &lt;place lat=".." lon=".."/&gt; per match.
    /// </summary>
    [XmlRoot("searchresults")]
    public class OsmGeoResponse
    {
        [XmlElement("place")]
        public OsmGeocode[] Geocodes { get; set; } = new OsmGeocode[0];
    }

    public class OsmGeocode
    {
        [XmlAttribute("lat")]
        public double Latitude { get; set; }

        [XmlAttribute("lon")]
        public double Longitude { get; set; }
    }

    /// <summary>
    /// A reverse geocoding answer in Nominatim's XML shape: &lt;reversegeocode&gt; with the
    /// &lt;addressparts&gt; of the place.
    /// </summary>
    [XmlRoot("reversegeocode")]
    public class OsmGeoAddressResponse
    {
        [XmlElement("addressparts")]
        public OsmAddress Address { get; set; }
    }

    public class OsmAddress
    {
        [XmlElement("house_number")] public string HouseNumber { get; set; }
        [XmlElement("road")] public string Road { get; set; }
        [XmlElement("suburb")] public string Suburb { get; set; }
        [XmlElement("city")] public string City { get; set; }
        [XmlElement("county")] public string County { get; set; }
        [XmlElement("state")] public string State { get; set; }
        [XmlElement("postcode")] public string Postcode { get; set; }
        [XmlElement("country_code")] public string CountryCode { get; set; }

        /// <summary>
        /// The address parts; without a road, the street is the most precise part the answer has:
        /// the suburb, city or state.
        /// </summary>
        public GeoAddress ToGeoAddress()
        {
            return new GeoAddress
            {
                SubThoroughFare = HouseNumber,
                ThoroughFare = Road ?? new[] { Suburb, City, State }.FirstOrDefault(p => !string.IsNullOrEmpty(p)),
                Locality = Suburb ?? City,
                SubAdminArea = County,
                AdminArea = State,
                PostalCode = Postcode,
                CountryISO = CountryCode?.ToUpperInvariant()
            };
        }
    }

    /// <summary>
    /// The request helpers Geo uses: a GET whose answer is read as text, with failure and success
    /// handlers, and the XML read of that text.
    /// </summary>
    public static class GeoHttpExtensions
    {
        public class GeoHttpResponse
        {
            public string ContentString { get; set; }
        }

        public static Task<GeoHttpResponse> Get(this HttpClient client, string url)
        {
            return client.GetStringAsync(url).ContinueWith(t => new GeoHttpResponse { ContentString = t.Result });
        }

        public static void Catch(this Task<GeoHttpResponse> task, Action<Exception> onError)
        {
            task.ContinueWith(t => onError(t.Exception.GetBaseException()), TaskContinuationOptions.OnlyOnFaulted);
        }

        public static void Then(this Task<GeoHttpResponse> task, Action<GeoHttpResponse> onDone)
        {
            task.ContinueWith(t => onDone(t.Result), TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        public static T ToXmlObject<T>(this string xml)
        {
            using (var reader = new StringReader(xml))
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }
    }
}
