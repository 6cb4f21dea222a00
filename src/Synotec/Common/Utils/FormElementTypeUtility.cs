using System;
using System.Collections.Generic;
using System.Globalization;

namespace Synotec.Common.Utils
{
    /// <summary>
    /// Groups of form element types and the answer text of date and time types.
    /// </summary>
    public static class FormElementTypeUtility
    {
        /// <summary>
        /// Types whose answer text is built from the chosen child answers.
        /// </summary>
        public static readonly HashSet<FormElementType> FormSelectAllTypes = new HashSet<FormElementType>
        {
            FormElementType.SelectOne,
            FormElementType.SelectMulti
        };

        /// <summary>
        /// Types whose answer is a date, a time or both.
        /// </summary>
        public static readonly HashSet<FormElementType> TimeTypes = new HashSet<FormElementType>
        {
            FormElementType.Date,
            FormElementType.Time,
            FormElementType.DateTime
        };

        /// <summary>
        /// A date/time answer value (as stored: ISO 8601 or invariant) as the formatter shows that
        /// type: date only, time only, or both. The value itself when it is not a date.
        /// </summary>
        public static string UpdateDateText(this IDateTimeFormatter formatter, string value, FormElementType type, bool isUtc)
        {
            DateTime dt;
            if (!DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out dt))
                return value;
            switch (type)
            {
                case FormElementType.Date:
                    return formatter.ToShortDate(dt, isUtc);
                case FormElementType.Time:
                    return formatter.ToShortTime(dt, isUtc);
                default:
                    return formatter.ToShortDateTime(dt, isUtc);
            }
        }
    }
}
