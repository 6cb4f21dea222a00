/*
 * Holds one place from a geocoding result, with data-contract members named for the serialized
 * keys display_name, address, lat and lon.
 */
using System.Runtime.Serialization;

namespace Synotec.Common.Utils
{
    [DataContract]
    public class LocationIQPlace
    {
        [DataMember(Name = "display_name")]
        public string DisplayName { get; set; }
        [DataMember(Name = "address")]
        public LocationIQAddress Address { get; set; }

        [DataMember(Name = "lat")]
        public double Lat { get; set; }

        [DataMember(Name = "lon")]
        public double Lon { get; set; }
    }

    /// <summary>
    /// The parts of a geocoding result's address.
    /// </summary>
    [DataContract]
    public class LocationIQAddress
    {
    }
}
