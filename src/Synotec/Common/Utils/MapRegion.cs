namespace Synotec.Common.Utils
{
    /// <summary>
    /// A map viewport given by its top-left corner, its centre, and its latitude and longitude
    /// spans.
    /// </summary>
    public class MapRegion
    {
        private GeoPoint _topLeft;
        private GeoPoint _center;
        private double _latitudeDelta, _longitudeDelta;
        public GeoPoint TopLeft
        {
            get => null;
            set
            {
            }
        }

        public GeoPoint Center
        {
            get => null;
            set
            {
            }
        }

        public double LatitudeDelta
        {
            get => (double)0;
            set
            {
            }
        }

        public double LongitudeDelta
        {
            get => (double)0;
            set
            {
            }
        }
    }
}
