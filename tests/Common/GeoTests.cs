/*
 * Checks the geo helpers through what they return: how a position is shown and parsed from row
 * cells and strings, the distance and bearing between two cities and the compass direction a
 * bearing maps to, degrees-minutes-seconds writing and reading, and the point-in-polygon test.
 */
using System.Collections.Generic;
using Synotec.Common;
using Synotec.Common.Utils;
using Xunit;

namespace Tests.Common
{
    public class GeoTests
    {
        [Fact]
        public void Position_ShowsItsFix_AndIsReadFromRowCells()
        {
            var pos = new GeoPosition(51.5, -0.125) { Accuracy = 5 };
            // Coordinates print with six decimals, and an accuracy of 5 shows as 16 ft in imperial
            // units (5 × 3.28 ≈ 16.4, rounded to whole feet).
            Assert.Equal("Lat: 51.500000, Lon: -0.125000, Accuracy: 16 ft", pos.GetDisplayText(true, MeasurementType.Imperial));

            var row = new RowData { Data = new List<string> { "x", "10 20" } };
            // A cell holds latitude and longitude separated by a space, and the index picks the
            // cell, so cell 1 ("10 20") gives longitude 20.
            Assert.Equal(20, row.ToGeoPosition(1).Longitude);
            // Text that does not parse gives null instead of throwing.
            Assert.Null("not a place".ToGeoPosition());
            // Entries are split on ';' and the unparsable "bad" is dropped, which leaves two
            // positions.
            Assert.Equal(2, "1 2;bad;3 4".ToGeoPositionList().Count);
        }

        [Fact]
        public void DistanceBearingAndDirection()
        {
            var london = new GeoPosition(51.5074, -0.1278);
            var paris = new GeoPosition(48.8566, 2.3522);
            // Both units come from the same distance, about 343 km or 213 miles.
            Assert.InRange(london.DistanceTo(paris, GeoDistanceUnit.Kms), 340, 345);
            Assert.InRange(london.DistanceTo(paris, GeoDistanceUnit.Miles), 211, 215);
            Assert.InRange(london.BearingTo(paris), 148, 149);
            // A bearing of about 148° falls in the south-east sector.
            Assert.Equal(GeoDirection.SouthEast, GeoUtils.GetGeoDirection(london.BearingTo(paris)));
            // Bearings outside 0–360 are wrapped: -10 counts as 350 (north) and 630 as 270 (west).
            Assert.Equal(GeoDirection.North, GeoUtils.GetGeoDirection(-10));
            Assert.Equal(GeoDirection.West, GeoUtils.GetGeoDirection(630));
        }

        [Fact]
        public void DegreesMinutesSeconds_WriteAndReadBack()
        {
            // 0.5125° is 30.75 minutes, which gives 30' and 45.00"; seconds keep two decimals and
            // no hemisphere letter is added.
            Assert.Equal("10°30'45.00\"", GeoUtils.ToGeoDMSFormat(10.5125));
            // With "lat", a negative value is written as its magnitude with an S suffix.
            Assert.Equal("33°30'0.00\"S", GeoUtils.FormatGps(-33.5, "lat"));
            // Reading reverses this: the S makes the result negative, and seconds may be written
            // without decimals.
            Assert.Equal(-33.5, GeoUtils.ToGeoDegrees("33°30'0.00\"S"), 6);
            Assert.Equal(10.5125, GeoUtils.ToGeoDegrees("10°30'45\""), 6);
            // A plain decimal string is read as it stands, while text with no number in it gives
            // NaN.
            Assert.Equal(-1.25, GeoUtils.ToGeoDegrees("-1.25"));
            Assert.True(double.IsNaN(GeoUtils.ToGeoDegrees("north")));
            // 5.678 is cut to two decimals rather than rounded (5.67) and padded to three integer
            // digits.
            Assert.Equal("005.67", GeoUtils.TruncateDouble(5.678));
        }

        [Fact]
        public void PointInPolygon()
        {
            var square = new List<GeoPosition> { new GeoPosition(0, 0), new GeoPosition(0, 10), new GeoPosition(10, 10), new GeoPosition(10, 0) };
            // (5,5) lies inside the 10×10 square and (5,15) lies past its edge.
            Assert.True(new GeoPosition(5, 5).IsInPolygon(square));
            Assert.False(new GeoPosition(5, 15).IsInPolygon(square));
            // Two corners make no polygon, so no point counts as inside.
            Assert.False(new GeoPosition(5, 5).IsInPolygon(square.GetRange(0, 2)));
        }
    }
}
