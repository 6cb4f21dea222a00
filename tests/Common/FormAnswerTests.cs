using System;
using System.Collections.Generic;
using Synotec.Common;
using Synotec.Common.Utils;
using Xunit;

namespace Tests.Common
{
    public class FormAnswerTests
    {
        private class Answer : FormAnswerBase<Answer> { }

        private class IsoFormatter : IDateTimeFormatter
        {
            public string ToShortDate(DateTime dateTime, bool isUtc = true) => dateTime.ToString("yyyy-MM-dd");
            public string ToShortTime(DateTime dateTime, bool isUtc = true) => dateTime.ToString("HH:mm");
            public string ToShortDateTime(DateTime dateTime, bool isUtc = true) => dateTime.ToString("yyyy-MM-dd HH:mm");
        }

        [Fact]
        public void AnswerText_JoinsChosenChoices_FormatsDates_AndHidesIrrelevant()
        {
            var fmt = new IsoFormatter();
            var select = new Answer
            {
                Type = FormElementType.SelectMulti, Value = "a b",
                Answers = new List<Answer> { new Answer { Value = "Red" }, new Answer { Value = "Blue" }, new Answer { Value = "Green", Irrelevant = true } }
            };
            Assert.Equal("Red, Blue", select.GetAnswerText(fmt));
            Assert.Equal("2024-03-05", new Answer { Type = FormElementType.Date, Value = "2024-03-05T10:20:00" }.GetAnswerText(fmt));
            Assert.Equal("10:20", new Answer { Type = FormElementType.Time, Value = "2024-03-05T10:20:00" }.GetAnswerText(fmt));
            Assert.Equal("", new Answer { Type = FormElementType.Text }.GetAnswerText(fmt));
            Assert.Null(new Answer { Type = FormElementType.Text, Value = "x", Irrelevant = true }.GetAnswerText(fmt));
        }

        [Fact]
        public void GeoAnswer_ReadsItsPosition()
        {
            var pos = new Answer { Type = FormElementType.GeoPoint, Value = "-33.5 151.25 12 4.5" }.GetGeoPosition();
            Assert.Equal(-33.5, pos.Latitude);
            Assert.Equal(151.25, pos.Longitude);
            Assert.Equal(4.5, pos.Accuracy);
            Assert.Null(new Answer { Type = FormElementType.GeoPoint }.GetGeoPosition());
        }
    }
}
