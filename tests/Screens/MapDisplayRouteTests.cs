using System.Collections.Generic;
using System.Net;
using Synotec.Common;
using Synotec.Mobile;
using Synotec.Mobile.Presenters;
using Xunit;

namespace Tests.Screens
{
    /// <summary>
    /// The map display's route, asked of the service's map routing (the stand-in server).
    /// </summary>
    [Collection("Server")]
    public class MapDisplayRouteTests : Tests.Data.SignedInTest
    {
        public MapDisplayRouteTests(Tests.Service.StandInServer server) : base(server)
        {
        }

        [Fact]
        public void Route_IsAskedLegByLeg_JoinedAtTheStops_RefusedWithoutAccess()
        {
            var stops = new List<GeoPosition>
            {
                new GeoPosition { Latitude = 51.5, Longitude = -0.12 },
                new GeoPosition { Latitude = 51.51, Longitude = -0.1 },
                new GeoPosition { Latitude = 51.52, Longitude = -0.09 }
            };

            var way = MapDisplayPR.RequestRoute(stops, "Pedestrian");

            // Two legs of two points each share the middle stop.
            Assert.Equal(3, way.Count);
            Assert.Equal(51.5, way[0].Latitude, 6);
            Assert.Equal(-0.09, way[2].Longitude, 6);

            AppSettings.AuthenticationGUID = "not a key";
            Assert.Throws<WebException>(() => MapDisplayPR.RequestRoute(stops, null));
        }
    }
}
