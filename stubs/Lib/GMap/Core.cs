// Stand-in for GMap.NET's core types (GMap.NET is not served by any registry here): the geographic point, the tile
// index, the tile image and the map provider base types that the program's map code names. No tiles are fetched.
// Not GMap.NET's own code.
using System;
using System.Globalization;
using System.IO;

namespace GMap.NET
{
    /// <summary>A point on the earth: latitude and longitude in degrees.</summary>
    public struct PointLatLng
    {
        public static readonly PointLatLng Empty = new PointLatLng();

        private double _lat;
        private double _lng;
        private bool _notEmpty;

        public PointLatLng(double lat, double lng)
        {
            _lat = lat;
            _lng = lng;
            _notEmpty = true;
        }

        public bool IsEmpty
        {
            get { return !_notEmpty; }
        }

        public double Lat
        {
            get { return _lat; }
            set { _lat = value; _notEmpty = true; }
        }

        public double Lng
        {
            get { return _lng; }
            set { _lng = value; _notEmpty = true; }
        }

        public static bool operator ==(PointLatLng a, PointLatLng b)
        {
            return a._lat == b._lat && a._lng == b._lng && a._notEmpty == b._notEmpty;
        }

        public static bool operator !=(PointLatLng a, PointLatLng b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is PointLatLng && this == (PointLatLng)obj;
        }

        public override int GetHashCode()
        {
            return _lat.GetHashCode() ^ _lng.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "{{Lat={0}, Lng={1}}}", Lat, Lng);
        }
    }

    /// <summary>A whole-number point: a tile's column and row at a zoom level.</summary>
    public struct GPoint
    {
        public GPoint(long x, long y)
        {
            X = x;
            Y = y;
        }

        public long X { get; set; }
        public long Y { get; set; }
    }

    /// <summary>A map tile's image data.</summary>
    public abstract class PureImage : IDisposable
    {
        public MemoryStream Data;

        public abstract void Dispose();
    }
}

namespace GMap.NET.MapProviders
{
    /// <summary>A source of map tiles: its id, name, overlay providers and tile images.</summary>
    public abstract class GMapProvider
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public abstract GMapProvider[] Overlays { get; }
        public abstract PureImage GetTileImage(GPoint pos, int zoom);
    }

    /// <summary>Base for OpenStreetMap-style tile sources.</summary>
    public abstract class OpenStreetMapProviderBase : GMapProvider
    {
    }
}
