using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Synotec.Common;
using Synotec.Mobile;
using Synotec.Mobile.Abstraction;
using Synotec.Mobile.Models;
using Synotec.Mobile.Presenters;
using Synotec.Mobile.Presenters.FormWidgets;
using Synotec.Mobile.Workers;
using Synotec.Win.Abstraction;
using Synotec.Win.UI.Controls;
using Tests.Data;
using Xunit;
using ZXing;
using ZXing.Common;

namespace Tests.Capture
{
    /// <summary>
    /// The scanner's decode of a camera frame (its pixels as 32-bit BGRA rows), with the reader
    /// the scanner builds for the formats a barcode field allows.
    /// </summary>
    public class BarcodeDecodeTests
    {
        /// <summary>
        /// A frame showing the code: black and white BGRA pixels of the written matrix.
        /// </summary>
        static byte[] Frame(BitMatrix matrix)
        {
            var pixels = new byte[matrix.Width * matrix.Height * 4];
            for (int y = 0; y < matrix.Height; y++)
                for (int x = 0; x < matrix.Width; x++)
                {
                    byte v = matrix[x, y] ? (byte)0 : (byte)255;
                    int i = (y * matrix.Width + x) * 4;
                    pixels[i] = pixels[i + 1] = pixels[i + 2] = v;
                    pixels[i + 3] = 255;
                }
            return pixels;
        }

        static Result Scan(BitMatrix matrix, List<BarcodeFormat> formats, int[] allowedLengths = null)
        {
            // As the scanner decodes a camera frame (its pixels as 32-bit BGRA rows).
            var frame = new RGBLuminanceSource(Frame(matrix), matrix.Width, matrix.Height, RGBLuminanceSource.BitmapFormat.BGRA32);
            return BitmapLuminanceSource.CreateReader(formats, allowedLengths).decodeWithState(new BinaryBitmap(new HybridBinarizer(frame)));
        }

        [Fact]
        public void QrAndOneDCodes_AreRead_ABlankFrameOrAFormatOrLengthNotAllowedIsNot()
        {
            var qr = new MultiFormatWriter().encode("SITE-42/VALVE-7", BarcodeFormat.QR_CODE, 240, 240);
            var code128 = new MultiFormatWriter().encode("A1234567", BarcodeFormat.CODE_128, 300, 80);

            var read = Scan(qr, null);
            Assert.Equal("SITE-42/VALVE-7", read.Text);
            Assert.Equal(BarcodeFormat.QR_CODE, read.BarcodeFormat);

            // A barcode field's formats: every 1D code.
            read = Scan(code128, BarcodeConfig.Default.SupportedFormats);
            Assert.Equal("A1234567", read.Text);
            Assert.Equal(BarcodeFormat.CODE_128, read.BarcodeFormat);

            Assert.Null(Scan(qr, BarcodeConfig.Default.SupportedFormats));
            Assert.Null(Scan(new BitMatrix(200, 200), null));

            // A field's minimum length goes to the reader: a shorter code is not taken.
            var itf = new MultiFormatWriter().encode("123456", BarcodeFormat.ITF, 300, 80);
            Assert.Equal("123456", Scan(itf, BarcodeConfig.Default.SupportedFormats, new BarcodeConfig(null, 6).AllowedLengths).Text);
            Assert.Null(Scan(itf, BarcodeConfig.Default.SupportedFormats, new BarcodeConfig(null, 8).AllowedLengths));
        }
    }

    /// <summary>
    /// A location capture (the GPS button, the map's centre, the photo's watermark) calls back
    /// with the position the device's location source reports.
    /// </summary>
    public class LocationCaptureTests
    {
        [Fact]
        public void Capture_CallsBackWithTheReportedPosition()
        {
            var navigation = AppConfig.Navigation;
            AppConfig.Navigation = null;
            Environment.SetEnvironmentVariable(System.Device.Location.GeoCoordinateWatcher.PositionSetting, "51.5074,-0.1278");
            try
            {
                var geo = new Geo();
                GeoPosition captured = null;
                var done = new ManualResetEventSlim();
                geo.CaptureLocation(p => { captured = p; done.Set(); }, 5, 5, fastAcquisition: true);

                Assert.True(done.Wait(10000));
                Assert.NotNull(captured);
                Assert.Equal(51.5074, captured.Latitude);
                Assert.Equal(-0.1278, captured.Longitude);
                Assert.Same(captured, geo.LastPosition);
            }
            finally
            {
                Environment.SetEnvironmentVariable(System.Device.Location.GeoCoordinateWatcher.PositionSetting, null);
                AppConfig.Navigation = navigation;
            }
        }
    }

    /// <summary>
    /// Form widgets opened on the capture screens, in a form opened as the form screen opens it.
    /// </summary>
    public abstract class CaptureFormTest : StoreTest
    {
        const string Template = @"<h:html xmlns=""http://www.w3.org/2002/xforms"" xmlns:h=""http://www.w3.org/1999/xhtml"">
  <h:head><h:title>Site</h:title></h:head>
  <model>
    <instance><data id=""site""><where/><plan/><meta><instanceID/></meta></data></instance>
    <bind nodeset=""/data/where"" type=""geopoint""/>
    <bind nodeset=""/data/plan"" type=""binary""/>
    <bind nodeset=""/data/meta/instanceID"" type=""string""/>
  </model>
  <h:body>
    <input ref=""/data/where""><label>Where is it?</label></input>
    <upload ref=""/data/plan"" mediatype=""image/*"" appearance=""draw""><label>Plan</label></upload>
  </h:body>
</h:html>";

        protected readonly FormPR Form;

        protected CaptureFormTest()
        {
            var screen = new FormScreen { Name = "Site", VersionNo = 1, ProviderId = 7 };
            Directory.CreateDirectory(Path.GetDirectoryName(screen.ConfigJsvPath));
            File.WriteAllText(screen.ConfigJsvPath, "{\"Design\":{\"TemplateName\":\"Site\"}}");
            File.WriteAllText(screen.GetFilePath(screen.AppTemplatePath), Template);
            Form = new FormPR(new FormPRParams(screen, AppView.Form, null));
            Form.StartEntry();
            Assert.True(Form.LoadEntry(), Form.ErrorMessage);
        }

        protected T Widget<T>(string name) where T : class, IFormWidgetPresenter
        {
            // The widget's view is not made: V elements need WPF.
            return (T)FormWidgetPresenter.Create(Form.Controller.GetQuestionPrompt(Forms.FormFillTests.Question(Form, name)), Form);
        }

        protected string Saved(string name)
        {
            using (var saver = new FormSaveToDisk())
                Assert.Equal(FormSaveToDisk.SAVED, saver.SaveForm(Form, false));
            return FormEntry.Get(Form.ActiveEntry.Id).Answers.First(a => a.Name == name).Value;
        }
    }

    /// <summary>
    /// The map capture screen: the point chosen takes its address from the stand-in server's
    /// reverse geocode, and becomes the geo-point widget's answer.
    /// </summary>
    [Collection("Server")]
    public class MapCaptureTests
    {
        public MapCaptureTests(Service.StandInServer server)
        {
            server.Use();
            AppConfig.Settings.GeocodeUrl = server.Url + "/geo";
        }

        sealed class ScreenContext : IContext
        {
            int _ran;
            public ScreenContext(GeoBase geo) { Geolocation = Geocoder = geo; }
            public object Context => this;
            /// <summary>How many answers ran on the screen's UI thread (the geocoder's each come here).</summary>
            public int Ran => Volatile.Read(ref _ran);
            public void QueueOnUiThread(Action action) { action(); Interlocked.Increment(ref _ran); }
            public NavigationBase Navigation => null;
            public LoggerBase Logger => null;
            public GeoBase Geolocation { get; }
            public GeoBase Geocoder { get; }
            public DeviceBase Device => null;
            public void Dispose() { }
        }

        [Fact]
        public void ChosenPoint_TakesTheServersAddress_AndIsTheWidgetsAnswer()
        {
            var map = new MapCapturePR { Context = new ScreenContext(new Geo()) };
            Assert.Null(map.Answer);

            var shown = new ManualResetEventSlim();
            map.SelectPoint(new GeoPosition(-36.85, 174.764) { Accuracy = 4 }, a => shown.Set());
            Assert.True(shown.Wait(10000));
            Assert.Equal("Harbour Road", map.Address.ThoroughFare);
            Assert.Equal("12", map.Address.SubThoroughFare);
            Assert.Equal("NZ", map.Address.CountryISO);

            Assert.Equal("-36.85 174.764 0 4", map.Answer);
            var answer = new Synotec.Mobile.FormAnswer { Type = FormElementType.GeoPoint, Value = map.Answer }.GetGeoPosition();
            Assert.Equal(-36.85, answer.Latitude);
            Assert.Equal(174.764, answer.Longitude);
            Assert.Equal(4, answer.Accuracy);
        }

        [Fact]
        public void PointChosenAgain_BeforeTheAddressCame_Wins()
        {
            var context = new ScreenContext(new Geo());
            var map = new MapCapturePR { Context = context };
            bool firstShown = false, shown = false;
            map.SelectPoint(new GeoPosition(-36.85, 174.764), a => firstShown = true);
            map.SelectPoint(new GeoPosition(-36.8601, 174.7), a => shown = true);

            // Both answers have come back: only the later point's is shown.
            Assert.True(SpinWait.SpinUntil(() => context.Ran == 2, 10000));
            Assert.True(shown);
            Assert.False(firstShown);
            Assert.Equal(-36.8601, map.SelectedPosition.Latitude);
            Assert.NotEqual("Harbour Road", map.Address?.ThoroughFare);
        }
    }

    /// <summary>
    /// The sketch screen's drawing, written to a file, becomes the sketch widget's answer; a
    /// widget with a picture gives it to be drawn over.
    /// </summary>
    [Collection("Store")]
    public class SketchHandBackTests : CaptureFormTest
    {
        [Fact]
        public void SavedSketch_BecomesTheAnswer_AndIsDrawnOverNextTime()
        {
            var widget = Widget<SketchWidgetPR>("plan");
            Assert.Null(((IBinaryWidgetPR)widget)._OriginalData);

            var sketch = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".jpg");
            File.WriteAllBytes(sketch, new byte[] { 0xFF, 0xD8, 1, 2, 3 });
            ((IBinaryWidgetPR)widget).UpdateImg(sketch, "png");

            var name = Saved("plan");
            Assert.StartsWith("plan-", name);
            Assert.Equal(new byte[] { 0xFF, 0xD8, 1, 2, 3 }, File.ReadAllBytes(widget.BinaryPath));
            Assert.Equal(File.ReadAllBytes(widget.BinaryPath), ((IBinaryWidgetPR)widget)._OriginalData);
            Assert.False(File.Exists(sketch));
        }
    }
}
