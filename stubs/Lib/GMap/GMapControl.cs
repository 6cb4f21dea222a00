// Stand-in for GMap.NET.WindowsPresentation's map control (GMap.NET is not served by any registry here; a map tile
// renderer is a renderer): a plain WPF control that holds the map's centre, zoom level, markers and routes and draws
// them on a blank background in Web Mercator (256-pixel world at zoom 0). No tiles are drawn. A left-button drag
// moves the map and the mouse wheel zooms. Not GMap.NET's own code.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;

namespace GMap.NET.WindowsPresentation
{
    public class GMapControl : ContentControl, IDisposable
    {
        private const double TileSize = 256d;
        private const double MaxLatitude = 85.05112878;
        private const double DragThreshold = 4d;

        private readonly Canvas _canvas;
        private readonly ObservableCollection<GMapMarker> _markers = new ObservableCollection<GMapMarker>();
        private readonly HashSet<GMapMarker> _shown = new HashSet<GMapMarker>();
        private PointLatLng _position = new PointLatLng(0d, 0d);
        private double _zoom = 2d;
        private Point? _dragStart;
        private PointLatLng _dragStartPosition;

        public GMapControl()
        {
            _canvas = new Canvas { ClipToBounds = true, Background = Brushes.WhiteSmoke };
            Content = _canvas;
            ClipToBounds = true;
            _markers.CollectionChanged += Markers_CollectionChanged;
            SizeChanged += (s, e) => UpdateMarkers();
        }

        /// <summary>The markers and routes on the map.</summary>
        public ObservableCollection<GMapMarker> Markers
        {
            get { return _markers; }
        }

        private const int MinZoom = 1;
        private const int MaxZoom = 19;

        /// <summary>The point shown at the control's centre.</summary>
        public PointLatLng Position
        {
            get { return _position; }
            set
            {
                _position = value;
                UpdateMarkers();
            }
        }

        /// <summary>The zoom level, kept between MinZoom and MaxZoom.</summary>
        public double Zoom
        {
            get { return _zoom; }
            set
            {
                _zoom = Math.Max(MinZoom, Math.Min(MaxZoom, value));
                UpdateMarkers();
            }
        }

        /// <summary>True while the user drags the map.</summary>
        public bool IsDragging { get; private set; }

        /// <summary>The geographic point under a point of the control (in device-independent pixels).</summary>
        public PointLatLng FromLocalToLatLng(int x, int y)
        {
            var centre = ToPixel(_position, _zoom);
            return FromPixel(new Point(centre.X + x - ActualWidth / 2d, centre.Y + y - ActualHeight / 2d), _zoom);
        }

        /// <summary>Where a geographic point falls on the control (in device-independent pixels).</summary>
        internal Point FromLatLngToLocal(PointLatLng point)
        {
            var centre = ToPixel(_position, _zoom);
            var p = ToPixel(point, _zoom);
            return new Point(p.X - centre.X + ActualWidth / 2d, p.Y - centre.Y + ActualHeight / 2d);
        }

        /// <summary>
        /// Centres the map on the markers (those of the given ZIndex, or all when null) and takes the largest zoom that
        /// shows them all. False when there is no such marker.
        /// </summary>
        public bool ZoomAndCenterMarkers(int? zIndex)
        {
            var points = _markers.Where(m => zIndex == null || m.ZIndex == zIndex.Value)
                .SelectMany(m => m.Points ?? new List<PointLatLng> { m.Position })
                .ToList();
            if (points.Count == 0)
                return false;

            double north = points.Max(p => p.Lat), south = points.Min(p => p.Lat);
            double east = points.Max(p => p.Lng), west = points.Min(p => p.Lng);
            var nw = ToPixel(new PointLatLng(north, west), 0d);
            var se = ToPixel(new PointLatLng(south, east), 0d);
            Position = FromPixel(new Point((nw.X + se.X) / 2d, (nw.Y + se.Y) / 2d), 0d);

            double width = Math.Max(ActualWidth, 1d), height = Math.Max(ActualHeight, 1d);
            int zoom = MaxZoom;
            while (zoom > MinZoom)
            {
                double scale = Math.Pow(2d, zoom);
                if ((se.X - nw.X) * scale <= width && (se.Y - nw.Y) * scale <= height)
                    break;
                zoom--;
            }
            Zoom = zoom;
            return true;
        }

        /// <summary>The shape drawn for a route through the given control points.</summary>
        public virtual Path CreateRoutePath(List<Point> localPath, bool addBlurEffect)
        {
            var figure = new PathFigure { IsClosed = false, IsFilled = false };
            if (localPath.Count > 0)
            {
                figure.StartPoint = localPath[0];
                figure.Segments.Add(new PolyLineSegment(localPath.Skip(1), true));
            }
            var geometry = new PathGeometry();
            geometry.Figures.Add(figure);

            var path = new Path
            {
                Data = geometry,
                Stroke = Brushes.Navy,
                StrokeThickness = 5d,
                StrokeLineJoin = PenLineJoin.Round,
                StrokeStartLineCap = PenLineCap.Round,
                StrokeEndLineCap = PenLineCap.Round,
                Opacity = 0.6d,
                IsHitTestVisible = false
            };
            if (addBlurEffect)
                path.Effect = new BlurEffect { KernelType = KernelType.Gaussian, Radius = 3d, RenderingBias = RenderingBias.Performance };
            return path;
        }

        /// <summary>The map takes the space it is offered (its content's size where that is unbounded).</summary>
        protected override Size MeasureOverride(Size constraint)
        {
            var size = base.MeasureOverride(constraint);
            return new Size(double.IsInfinity(constraint.Width) ? size.Width : constraint.Width,
                double.IsInfinity(constraint.Height) ? size.Height : constraint.Height);
        }

        public virtual void Dispose()
        {
            _markers.CollectionChanged -= Markers_CollectionChanged;
            foreach (var marker in _shown.ToList())
                RemoveMarker(marker);
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.ChangedButton == MouseButton.Left)
            {
                _dragStart = e.GetPosition(this);
                _dragStartPosition = _position;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_dragStart == null || e.LeftButton != MouseButtonState.Pressed)
                return;

            var now = e.GetPosition(this);
            var delta = now - _dragStart.Value;
            if (!IsDragging && delta.Length < DragThreshold)
                return;
            if (!IsDragging)
            {
                IsDragging = true;
                CaptureMouse();
            }
            var start = ToPixel(_dragStartPosition, _zoom);
            Position = FromPixel(new Point(start.X - delta.X, start.Y - delta.Y), _zoom);
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.ChangedButton == MouseButton.Left)
            {
                _dragStart = null;
                if (IsDragging)
                {
                    IsDragging = false;
                    ReleaseMouseCapture();
                }
            }
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            Zoom = Math.Round(_zoom) + (e.Delta > 0 ? 1 : -1);
            e.Handled = true;
        }

        private void Markers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Clear() names no removed items: drop every shown marker no longer in the collection.
                foreach (var marker in _shown.Where(m => !_markers.Contains(m)).ToList())
                    RemoveMarker(marker);
                foreach (var marker in _markers)
                    AddMarker(marker);
                return;
            }
            if (e.OldItems != null)
                foreach (GMapMarker marker in e.OldItems)
                    RemoveMarker(marker);
            if (e.NewItems != null)
                foreach (GMapMarker marker in e.NewItems)
                    AddMarker(marker);
        }

        private void AddMarker(GMapMarker marker)
        {
            marker.Map = this;
            _shown.Add(marker);
            UpdateMarker(marker);
        }

        private void RemoveMarker(GMapMarker marker)
        {
            if (marker.Drawn != null)
                _canvas.Children.Remove(marker.Drawn);
            marker.Drawn = null;
            if (marker.Map == this)
                marker.Map = null;
            _shown.Remove(marker);
        }

        internal void UpdateMarkers()
        {
            foreach (var marker in _markers)
                UpdateMarker(marker);
        }

        /// <summary>Puts the marker's shape (a route's path is rebuilt for the current view) at its place on the control.</summary>
        internal void UpdateMarker(GMapMarker marker)
        {
            if (marker.Map != this || !_shown.Contains(marker))
                return;

            var route = marker as GMapRoute;
            if (route != null)
                route.RegenerateShape(this);

            var shape = marker.Shape ?? marker.DefaultShape();
            if (marker.Drawn != shape)
            {
                if (marker.Drawn != null)
                    _canvas.Children.Remove(marker.Drawn);
                var oldParent = VisualTreeHelper.GetParent(shape) as Panel;
                if (oldParent != null)
                    oldParent.Children.Remove(shape);
                _canvas.Children.Add(shape);
                marker.Drawn = shape;
            }

            Panel.SetZIndex(shape, marker.ZIndex);
            if (route != null)
            {
                Canvas.SetLeft(shape, 0d);
                Canvas.SetTop(shape, 0d);
            }
            else
            {
                var local = FromLatLngToLocal(marker.Position);
                Canvas.SetLeft(shape, local.X + marker.Offset.X);
                Canvas.SetTop(shape, local.Y + marker.Offset.Y);
            }
        }

        private static Point ToPixel(PointLatLng point, double zoom)
        {
            double size = TileSize * Math.Pow(2d, zoom);
            double lat = Math.Max(-MaxLatitude, Math.Min(MaxLatitude, point.Lat)) * Math.PI / 180d;
            double x = (point.Lng + 180d) / 360d;
            double y = 0.5d - Math.Log((1d + Math.Sin(lat)) / (1d - Math.Sin(lat))) / (4d * Math.PI);
            return new Point(x * size, y * size);
        }

        private static PointLatLng FromPixel(Point pixel, double zoom)
        {
            double size = TileSize * Math.Pow(2d, zoom);
            double x = pixel.X / size - 0.5d;
            double y = 0.5d - pixel.Y / size;
            double lat = 90d - 360d * Math.Atan(Math.Exp(-y * 2d * Math.PI)) / Math.PI;
            double lng = 360d * x;
            // Longitude wraps round the world; latitude stops at the projection's edge.
            lng = ((lng + 180d) % 360d + 360d) % 360d - 180d;
            return new PointLatLng(Math.Max(-MaxLatitude, Math.Min(MaxLatitude, lat)), lng);
        }
    }
}
