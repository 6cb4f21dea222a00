// Stand-in for GMap.NET's core types (GMap.NET is not served by any registry here): the geographic point, the tile
// index, the tile image and the map provider base types that the program's map code names. No tiles are fetched.
// Not GMap.NET's own code.
using System;

namespace GMap.NET
{
    /// <summary>A point on the earth: latitude and longitude in degrees.</summary>
    public struct PointLatLng
    {
        public PointLatLng(double lat, double lng)
        {
            Lat = lat;
            Lng = lng;
        }

        public double Lat { get; }
        public double Lng { get; }
    }

    /// <summary>A whole-number point: a tile's column and row at a zoom level.</summary>
    public struct GPoint
    {
    }

    /// <summary>A map tile's image data.</summary>
    public abstract class PureImage
    {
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
