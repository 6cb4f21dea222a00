/*
 * A read-only latitude and longitude pair, both held as double.
 */
namespace Synotec.Common
{
    public interface ILatLng
    {
        double Latitude { get; }

        double Longitude { get; }
    }
}
