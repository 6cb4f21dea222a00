using System.Runtime.Serialization;

namespace Synotec.Common.Utils
{
    /// <summary>
    /// Data contract for one geocoding result. The DataMember names match the lowercase JSON keys
    /// display_name, address, lat and lon.
    /// </summary>
    [DataContract]
    public class LocationIQPlace
    {
        [DataMember(Name = "display_name")]
        public string DisplayName
        {
            get => (string)null;
            set
            {
            }
        }
        [DataMember(Name = "address")]
        public LocationIQAddress Address
        {
            get => null;
            set
            {
            }
        }

        [DataMember(Name = "lat")]
        public double Lat
        {
            get => (double)0;
            set
            {
            }
        }

        [DataMember(Name = "lon")]
        public double Lon
        {
            get => (double)0;
            set
            {
            }
        }
    }
}
