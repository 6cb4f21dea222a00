using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Synotec.Common;
using Synotec.Common.Utils;
using Synotec.Mobile.Abstraction;
using Synotec.Mobile.Models;
using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters
{
    /// <summary>
    /// The screen side of the context, as the display presenters reach it (Context.Screen).
    /// </summary>
    public class ContextScreen
    {
        private readonly IContext _context;

        public ContextScreen(IContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Runs the action on the UI thread (at once when there is no UI context), as ScreenRun
        /// does.
        /// </summary>
        public void RunInGui(Action action)
        {
            if (_context == null)
            {
                action();
                return;
            }
            _context.QueueOnUiThread(action);
        }
    }

    /// <summary>
    /// The map side of the context, as the map display reaches it (Context.Map): directions by
    /// the system's map handler.
    /// </summary>
    public class ContextMap
    {
        /// <summary>
        /// Hands the directions to the system's map handler: "ds" from the first pin to the
        /// second, "d" to the last pin from where the device is. The pins come '|'-separated in
        /// the "pins" parameter.
        /// </summary>
        public void NavigateTo(string mode, Querystring parameters)
        {
            var text = parameters["pins"] as string ?? "";
            var pins = text.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).Select(p => new GeoPoint(p)).ToList();
            if (pins.Count == 0) return;
            Func<GeoPoint, string> pos = p => "pos." + p.Latitude.ToString(CultureInfo.InvariantCulture) + "_" + p.Longitude.ToString(CultureInfo.InvariantCulture);
            var rtp = mode == "ds" ? pos(pins[0]) + "~" + pos(pins[1]) : "~" + pos(pins[pins.Count - 1]);
            AppConfig.Navigation.OpenWeb("bingmaps:?rtp=" + rtp);
        }
    }

    /// <summary>
    /// The parameters of a map request (a static map's render parameters): names to values, a
    /// name not set reading as null.
    /// </summary>
    public class Querystring
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public object this[string name] {
            get { object value; return _values.TryGetValue(name, out value) ? value : null; }
            set { _values[name] = value; }
        }
    }

    /// <summary>
    /// The web view as the web display presenter names it (Page.VwWeb): its load events, address
    /// and history, on the page's VWebView.
    /// </summary>
    public class WebDisplayView
    {
        private readonly VWebView _web;

        public WebDisplayView(VWebView web)
        {
            _web = web;
        }

        public event Action<string> LoadFailed { add { _web.PageLoadFailed += value; } remove { _web.PageLoadFailed -= value; } }
        public event Action LoadStarted { add { _web.PageLoadStarted += value; } remove { _web.PageLoadStarted -= value; } }
        public event Action LoadFinished { add { _web.PageLoadFinished += value; } remove { _web.PageLoadFinished -= value; } }
        public event Action<string> TitleChanged { add { _web.TitleChanged += value; } remove { _web.TitleChanged -= value; } }
        public event Action<double> LoadingProgress { add { _web.LoadingProgressChanged += value; } remove { _web.LoadingProgressChanged -= value; } }

        /// <summary>
        /// The address shown; the web view loads it once it is joined to the page.
        /// </summary>
        public string Address {
            get { return _web.WebAddress; }
            set { _web.WebAddress = value; }
        }

        public bool CanGoBack => _web.CanGoBack();

        /// <summary>
        /// The web view takes the whole width and height it is given.
        /// </summary>
        public void Fill()
        {
            _web.WidthType = VSizeType.Fill;
            _web.HeightType = VSizeType.Fill;
        }

        public void GoBack()
        {
            _web.GoBack();
        }
    }

    /// <summary>
    /// The nav bar as the map display presenter names it (Page.NavigationBar): its left and right
    /// buttons.
    /// </summary>
    public class MapDisplayNavBar
    {
        private readonly VNavBar _bar;

        public MapDisplayNavBar(VNavBar bar)
        {
            _bar = bar;
        }

        public NavBarButton LeftButton => new NavBarButton(_bar.LeftBtn0);

        public NavBarButton RightButton => new NavBarButton(_bar.RightBtn0);
    }

    /// <summary>
    /// A nav bar button as the map display presenter sets it: shown or not, its image, its width.
    /// </summary>
    public class NavBarButton
    {
        private readonly VButton _button;

        public NavBarButton(VButton button)
        {
            _button = button;
        }

        public bool IsVisible {
            get { return _button.Visible; }
            set { _button.Visible = value; }
        }

        /// <summary>
        /// One image per platform; the first is the desktop's (an image of the program), the
        /// others name other platforms' icons.
        /// </summary>
        public string[] ImagePath {
            get { return new[] { _button.Image }; }
            set { _button.Image = value != null && value.Length > 0 ? value[0] : null; }
        }

        /// <summary>
        /// The button's look: its requested width.
        /// </summary>
        public NavBarButton Visual => this;

        public int WidthRequest {
            get { return _button.Width; }
            set { _button.Width = value; }
        }
    }

    /// <summary>
    /// The parameters a screen presenter is opened with.
    /// </summary>
    public static class ScreenParameters
    {
        /// <summary>
        /// The screen a presenter is opened with: the screen itself, or the first Guid among the
        /// parameters as its id or key; null when there is neither.
        /// </summary>
        public static T ScreenFrom<T>(object[] parameters) where T : Screen, new()
        {
            var screen = parameters?.OfType<T>().FirstOrDefault();
            if (screen != null)
                return screen;
            var key = parameters?.OfType<Guid>().FirstOrDefault() ?? Guid.Empty;
            return key == Guid.Empty ? null : (Screen.Get<T>(key) ?? Screen.GetLatest<T>(key));
        }

        /// <summary>
        /// The data source a design names, by its name or external id; null when none has it.
        /// </summary>
        public static DataSource DataSourceNamed(string name)
        {
            return name == null ? null : DataSource.GetAll().FirstOrDefault(d => d.Name == name || d.ExternalId == name);
        }
    }

    /// <summary>
    /// Members the screen presenters call under other names: Context.Screen, Logger.Log and the
    /// map's annotation lookups.
    /// </summary>
    public static class ScreenDisplayExtensions
    {
        extension(IContext context)
        {
            public ContextScreen Screen => new ContextScreen(context);
        }

        extension(IContext context)
        {
            public ContextMap Map => new ContextMap();
        }

        extension(VMapView map)
        {
            /// <summary>
            /// The region the map shows, and half its height in metres.
            /// </summary>
            public MapRegion Bounds => map.Region;

            public double Radius => map.Region == null ? 0 : map.Region.LatitudeDelta / 2 * 111320;
        }

        /// <summary>
        /// The map's render parameters: its centre and map type.
        /// </summary>
        public static Querystring GetRenderParameters(this VMapView map)
        {
            var parameters = new Querystring();
            if (map.Center != null)
                parameters["center"] = map.Center.ToLatLonString(',');
            parameters["mapType"] = map.MapType;
            return parameters;
        }

        /// <summary>
        /// The zoom level, as tile maps count it (0 the whole world), that shows radius metres
        /// around the region's centre; 0 when the region is not known.
        /// </summary>
        public static int GetZoom(this VMapView map, MapRegion bounds, double radius)
        {
            if (bounds == null || radius <= 0)
                return 0;
            return (int)Math.Max(0, Math.Min(21, Math.Round(Math.Log(40075016.686 / (2 * radius), 2))));
        }

        public static string ToStringInvariant(this int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        extension(VVisualElement element)
        {
            /// <summary>
            /// The element's id in the log: its name.
            /// </summary>
            public string ID => element.Name;
        }

        extension(VTextBox box)
        {
            /// <summary>
            /// The text box's hint: its placeholder.
            /// </summary>
            public string Hint => box.Placeholder;
        }

        /// <summary>
        /// A trace line in the program's log (none when there is no logger).
        /// </summary>
        public static void Log(this LoggerBase logger, string message, [CallerMemberName] string location = "")
        {
            logger?.Debug(message, location);
        }

        /// <summary>
        /// Tells whoever follows the layout that its children changed.
        /// </summary>
        public static void Refresh<T>(this VDynamicLayout<T> layout) where T : VElement
        {
            layout.OnChildrenChanged();
        }

        /// <summary>
        /// The first of the map's annotations that matches; null when none does.
        /// </summary>
        public static VMapAnnotation FindFirst(this VMapView map, Func<VMapAnnotation, bool> match)
        {
            return map.Annotations?.Children.FirstOrDefault(match);
        }

        /// <summary>
        /// The annotation as the given kind; null when it is another kind.
        /// </summary>
        public static T Cast<T>(this VMapAnnotation annotation) where T : VMapAnnotation
        {
            return annotation as T;
        }

        /// <summary>
        /// Removes the annotations of the given kind.
        /// </summary>
        public static void RemoveType(this VDynamicLayout<VMapAnnotation> annotations, Type type)
        {
            annotations?.Children.RemoveAll(type.IsInstanceOfType);
        }
    }
}
