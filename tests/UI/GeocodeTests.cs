/*
 * Points the app's geocoding setting at the shared server's /geo path, then calls Geo.Geocode
 * through a helper that blocks until its callback fires. The test checks that an unknown address
 * yields null.
 */
using System.Collections.Generic;
using System.Threading;
using Synotec.Common;
using Synotec.Mobile;
using Synotec.Win.Abstraction;
using Xunit;

namespace Tests.UI
{
    /// <summary>
    /// Geo asks the geocoding address of the settings (here the stand-in server's /geo) and reads
    /// its Nominatim-shaped XML.
    /// </summary>
    [Collection("Server")]
    public class GeocodeTests
    {
        private readonly Tests.Service.StandInServer _server;

        public GeocodeTests(Tests.Service.StandInServer server)
        {
            _server = server;
            _server.Use();
            AppConfig.Settings.GeocodeUrl = _server.Url + "/geo";
        }

        /// <summary>
        /// Wraps a callback-style call so a test can read its result directly. The callback stores
        /// the value before setting the event, so the value read after Wait is the one delivered.
        /// </summary>
        static T Wait<T>(System.Action<System.Action<T>> call)
        {
            var done = new ManualResetEventSlim();
            T got = default(T);
            call(r => { got = r; done.Set(); });
            // Fails the test if no callback arrives within 10 seconds.
            Assert.True(done.Wait(10000));
            return got;
        }

        [Fact]
        public void Geocode_OfAnUnknownAddress_GivesNull()
        {
            Assert.Null(Wait<List<GeoPosition>>(cb => new Geo().Geocode(null, "Nowhere Street", cb)));
        }
    }
}
