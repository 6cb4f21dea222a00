/*
 * Holds a map region as a center, a top-left corner and latitude and longitude spans. The setters
 * only store values, so keeping them consistent falls to the caller, as CalculateRegion does by
 * placing TopLeft half a span above and left of Center.
 */
namespace Synotec.Common.Utils
{
    public class MapRegion
    {
        private GeoPoint _topLeft;
        private GeoPoint _center;
        private double _latitudeDelta, _longitudeDelta;
        public GeoPoint TopLeft
        {
            get => _topLeft;
            set
            {
                _topLeft = value;
            }
        }

        public GeoPoint Center
        {
            get => _center;
            set
            {
                _center = value;
            }
        }

        public double LatitudeDelta
        {
            get => _latitudeDelta;
            set
            {
                _latitudeDelta = value;
            }
        }

        public double LongitudeDelta
        {
            get => _longitudeDelta;
            set
            {
                _longitudeDelta = value;
            }
        }
    }
}
