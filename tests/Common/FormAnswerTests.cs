/*
 * Checks how GetAnswerText turns stored answers into display text: a multi-select joins its
 * relevant sub-answers with commas, a date or time is shown in the current culture, an empty text
 * answer gives an empty string and an irrelevant answer gives null.
 */
using System.Collections.Generic;
using System.Globalization;
using Synotec.Common;
using Synotec.Mobile;
using Xunit;

namespace Tests.Common
{
    public class FormAnswerTests
    {
        [Fact]
        public void AnswerText_JoinsChosenChoices_FormatsDates_AndHidesIrrelevant()
        {
            var culture = CultureInfo.CurrentCulture;
            // The culture is pinned to the invariant one so that 2024-03-05 reads as 03/05/2024,
            // month first; the finally block puts the caller's culture back.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                var fmt = new DisplayDateTimeFormatter();
                // The shown text comes from the sub-answers' values, not from Value "a b", and
                // Green is left out because it is irrelevant.
                var select = new FormAnswer
                {
                    Type = FormElementType.SelectMulti, Value = "a b",
                    Answers = new List<FormAnswer> { new FormAnswer { Value = "Red" }, new FormAnswer { Value = "Blue" }, new FormAnswer { Value = "Green", Irrelevant = true } }
                };
                Assert.Equal("Red, Blue", select.GetAnswerText(fmt));
                // A stored date or time is shown as it was given, in the display culture.
                Assert.Equal("03/05/2024", new FormAnswer { Type = FormElementType.Date, Value = "2024-03-05T10:20:00" }.GetAnswerText(fmt));
                Assert.Equal("10:20", new FormAnswer { Type = FormElementType.Time, Value = "2024-03-05T10:20:00" }.GetAnswerText(fmt));
                Assert.Equal("", new FormAnswer { Type = FormElementType.Text }.GetAnswerText(fmt));
                Assert.Null(new FormAnswer { Type = FormElementType.Text, Value = "x", Irrelevant = true }.GetAnswerText(fmt));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
