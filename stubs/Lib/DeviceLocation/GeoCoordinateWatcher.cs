// Stand-in for System.Device.Location (the .NET Framework location API; a GPS is a device and there is none here):
// the watcher, coordinate and position types as the program's Geo uses them. The position comes from the
// environment variable GEO_POSITION, "latitude,longitude" in invariant culture (e.g. "51.5074,-0.1278"); the watcher
// reads it on Start and then every second, and raises PositionChanged whenever it holds a new valid value.
// Not Microsoft's code.
using System;
using System.Globalization;
using System.Threading;

namespace System.Device.Location
{
    /// <summary>A latitude and longitude in degrees.</summary>
    public class GeoCoordinate
    {
        public GeoCoordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    /// <summary>A location.</summary>
    public class GeoPosition<T>
    {
        public GeoPosition(T position)
        {
            Location = position;
        }

        public T Location { get; }
    }

    public class GeoPositionChangedEventArgs<T> : EventArgs
    {
        public GeoPositionChangedEventArgs(GeoPosition<T> position)
        {
            Position = position;
        }

        public GeoPosition<T> Position { get; private set; }
    }

    /// <summary>Reports the position named by the GEO_POSITION setting while started.</summary>
    public class GeoCoordinateWatcher
    {
        public const string PositionSetting = "GEO_POSITION";

        private readonly object _lock = new object();
        private Timer _timer;
        private SynchronizationContext _context;
        private string _lastValue;

        public event EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>> PositionChanged;

        public void Start()
        {
            lock (_lock)
            {
                if (_timer != null)
                    return;
                // Events are raised on the thread that started the watcher when it has a context (the UI thread).
                _context = SynchronizationContext.Current;
                _lastValue = null;
                _timer = new Timer(Poll, null, 0, 1000);
            }
        }

        public void Stop()
        {
            lock (_lock)
            {
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }
            }
        }

        private void Poll(object state)
        {
            var value = Environment.GetEnvironmentVariable(PositionSetting);
            GeoCoordinate coordinate;
            lock (_lock)
            {
                if (_timer == null || value == _lastValue || !TryParse(value, out coordinate))
                    return;
                _lastValue = value;
            }

            var args = new GeoPositionChangedEventArgs<GeoCoordinate>(new GeoPosition<GeoCoordinate>(coordinate));
            if (_context != null)
                _context.Post(_ => Raise(args), null);
            else
                Raise(args);
        }

        private void Raise(GeoPositionChangedEventArgs<GeoCoordinate> args)
        {
            var handler = PositionChanged;
            if (handler != null)
                handler(this, args);
        }

        private static bool TryParse(string value, out GeoCoordinate coordinate)
        {
            coordinate = null;
            if (string.IsNullOrWhiteSpace(value))
                return false;
            var parts = value.Split(',');
            double lat, lon;
            if (parts.Length != 2
                || !double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out lat)
                || !double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out lon)
                || lat < -90 || lat > 90 || lon < -180 || lon > 180)
                return false;
            coordinate = new GeoCoordinate(lat, lon);
            return true;
        }
    }
}
