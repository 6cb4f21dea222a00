// Stand-in for GMap.NET.WindowsPresentation's marker and route (GMap.NET is not served by any registry here): a
// marker is a geographic position with a WPF shape drawn there (a small pin when it has none); a route is a marker
// holding a list of points, drawn as a line through them. Not GMap.NET's own code.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace GMap.NET.WindowsPresentation
{
    public class GMapMarker
    {
        private PointLatLng _position;
        private UIElement _shape;
        private Point _offset;
        private int _zIndex;
        private UIElement _defaultShape;

        public GMapMarker(PointLatLng pos)
        {
            _position = pos;
        }

        /// <summary>The map showing this marker, while it is in a map's Markers.</summary>
        internal GMapControl Map { get; set; }

        /// <summary>Any object the caller keeps with the marker.</summary>
        public object Tag { get; set; }

        public PointLatLng Position
        {
            get { return _position; }
            set { _position = value; Update(); }
        }

        /// <summary>The element drawn at the position; its top left corner sits at the position plus Offset.</summary>
        public UIElement Shape
        {
            get { return _shape; }
            set { _shape = value; Update(); }
        }

        public Point Offset
        {
            get { return _offset; }
            set { _offset = value; Update(); }
        }

        public int ZIndex
        {
            get { return _zIndex; }
            set { _zIndex = value; Update(); }
        }

        /// <summary>The points a route passes through; null for a plain marker.</summary>
        internal virtual List<PointLatLng> Points
        {
            get { return null; }
        }

        internal UIElement Drawn { get; set; }

        internal UIElement DefaultShape()
        {
            if (_defaultShape == null)
            {
                _defaultShape = new Ellipse
                {
                    Width = 14d,
                    Height = 14d,
                    Fill = Brushes.Red,
                    Stroke = Brushes.White,
                    StrokeThickness = 2d,
                    RenderTransform = new TranslateTransform(-7d, -7d)
                };
            }
            return _defaultShape;
        }

        private void Update()
        {
            if (Map != null)
                Map.UpdateMarker(this);
        }
    }

    public class GMapRoute : GMapMarker
    {
        private readonly List<PointLatLng> _points;

        public GMapRoute(IEnumerable<PointLatLng> points)
            : this(new List<PointLatLng>(points))
        {
        }

        private GMapRoute(List<PointLatLng> points)
            : base(points.FirstOrDefault())
        {
            _points = points;
        }

        internal override List<PointLatLng> Points
        {
            get { return _points; }
        }

        /// <summary>Rebuilds the route's line for the map's current centre and zoom.</summary>
        internal void RegenerateShape(GMapControl map)
        {
            if (map == null)
                return;
            var local = _points.Select(p => map.FromLatLngToLocal(p)).ToList();
            var path = map.CreateRoutePath(local, true);
            if (Shape is Path)
                ((Path)Shape).Data = path.Data;
            else
                ShapeSilently(path);
        }

        private void ShapeSilently(UIElement shape)
        {
            var map = Map;
            Map = null;
            Shape = shape;
            Map = map;
        }
    }
}
