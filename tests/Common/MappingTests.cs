/*
 * Checks how tile URLs are built, including how neighbouring tiles are spread over the a/b/c
 * server letters, and how a map region is computed around one point or several.
 */
using Synotec.Common;
using Synotec.Common.Utils;
using Xunit;

namespace Tests.Common
{
    public class MappingTests
    {
        [Fact]
        public void TileUrl_SpreadsNeighbouringTilesOverTheServers()
        {
            // Tile x=10, y=3 is placed into the template at zoom 16 on server "b".
            Assert.Equal("https://b.tile.thunderforest.com/YOUR_STYLE_ID/16/10/3.png?apikey=YOUR_API_KEY",
                MappingUtils.GetTileUrl(MappingUtils.MAPPING_URL, 10, 3));
            // Moving one tile in x changes the server: 10,3 gives b and 11,3 gives c.
            Assert.Equal("c", MappingUtils.GetServerValue(11, 3));
            Assert.Equal("a", MappingUtils.GetServerValue(1, 1, 2));
        }

        [Fact]
        public void Region_HoldsEveryPoint_AndIsNeverSmallerThanTheMinimum()
        {
            var single = MappingUtils.CalculateRegion(new GeoPoint(51.5, -0.1), 10);
            Assert.Equal(51.5, single.Center.Latitude, 6);
            // With one point, the latitude span is the size divided by 111.32 km per degree (10 /
            // 111.32 ≈ 0.0898°), and at this latitude the longitude span comes out wider.
            Assert.Equal(10 / 111.32, single.LatitudeDelta, 6);
            Assert.True(single.LongitudeDelta > single.LatitudeDelta);
            Assert.Equal(51.5 + single.LatitudeDelta / 2, single.TopLeft.Latitude, 6);

            // The two points span 2° of latitude, more than the 1 km minimum, so the points set
            // the span and the top-left corner sits at the smallest longitude.
            var spread = MappingUtils.CalculateRegion(new[] { new GeoPoint(50, 1), new GeoPoint(52, 3) }, 1);
            Assert.Equal(51, spread.Center.Latitude, 6);
            Assert.Equal(2, spread.LatitudeDelta, 6);
            Assert.Equal(1, spread.TopLeft.Longitude, 6);

            // An empty set of points gives null, not an empty region.
            Assert.Null(MappingUtils.CalculateRegion(new GeoPoint[0], 1));
        }
    }
}
