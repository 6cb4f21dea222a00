/*
 * Converts between dates and day counts since the Unix epoch in UTC. Counts are held as doubles
 * whose fraction is the time of day. Normalize turns doubles, DateTime values or text into days,
 * returning NA when text fails to parse. FormatDate, DateAdd and the conversion methods turn day
 * counts back into DateTime values or text. DateDiff uses AdjustDatePartToDays to express a day
 * difference in other units.
 */
using System;
using System.Globalization;

namespace TorriTia.Core.Utils
{
    /// <summary>
    /// Dates in form expressions: a date is a number of days since 1 January 1970 (UTC).
    /// </summary>
    public static class DateUtils
    {
        /// <summary>
        /// Stands for "no date".
        /// </summary>
        public static readonly object NA = double.NaN;

        /// <summary>
        /// Kind is Utc, so every FromDays result is UTC and ToLocalTime converts from UTC.
        /// </summary>
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private static double ToDays(DateTime d)
        {
            // Subtraction ignores Kind, so a Local or Unspecified value is counted as if it were
            // UTC. Example: 1970-01-02 12:00 gives 1.5.
            return (d - Epoch).TotalDays;
        }

        private static DateTime FromDays(double days)
        {
            return Epoch.AddDays(days);
        }

        /// <summary>
        /// A date, text or number as days; "round" drops the time of day.
        /// </summary>
        public static object Normalize(object o, object format, string mode)
        {
            double days;
            if (o is double)
                days = (double)o;
            else if (o is DateTime)
                days = ToDays((DateTime)o);
            else
            {
                DateTime d;
                string s = o == null ? "" : o.ToString();
                string f = format as string;
                // Without a format the text is parsed freely; with one, exactly. A value without a
                // zone is taken as UTC. Null becomes an empty string, which fails to parse and
                // gives NA.
                bool ok = string.IsNullOrEmpty(f)
                    ? DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out d)
                    : DateTime.TryParseExact(s, f, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out d);
                if (!ok)
                    return NA;
                days = ToDays(d);
            }
            // Floor goes toward earlier days: 1.75 gives 1, and -0.25 gives -1.
            return mode == "round" ? Math.Floor(days) : days;
        }

        public static string FormatDate(double days, string format)
        {
            return FromDays(days).ToString(string.IsNullOrEmpty(format) ? "yyyy-MM-dd" : format, CultureInfo.InvariantCulture);
        }

        public static double AdjustDatePartToDays(double amount, string unit)
        {
            switch (unit)
            {
                // "m" means minutes and "mo" months. A month is 365.25 / 12 = 30.4375 days. An
                // unknown unit counts as days.
                case "w": case "week": case "weeks": return amount * 7;
                case "h": case "hour": case "hours": return amount / 24;
                case "m": case "min": case "minute": case "minutes": return amount / 1440;
                case "s": case "second": case "seconds": return amount / 86400;
                case "y": case "year": case "years": return amount * 365.25;
                case "mo": case "month": case "months": return amount * 365.25 / 12;
                default: return amount;
            }
        }

        public static DateTime DateAdd(double days, double date, string kind)
        {
            DateTime d = FromDays(date).AddDays(days);
            // "date" drops the time of day after adding.
            return kind == "date" ? d.Date : d;
        }

        public static DateTime ToLocalDateTime(double days, int offsetMinutes)
        {
            // ToLocalTime uses the machine's time zone before the offset is added.
            return FromDays(days).ToLocalTime().AddMinutes(offsetMinutes);
        }

        public static DateTime ToUTCDateTime(double days, int offsetMinutes)
        {
            return FromDays(days).AddMinutes(offsetMinutes);
        }

        /// <summary>
        /// end minus start in the unit asked for; weekends can be left out of day counts.
        /// </summary>
        public static double DateDiff(double start, double end, string unit, bool excludeWeekends)
        {
            double days = end - start;
            if (excludeWeekends)
            {
                // Counts weekdays in [a, b) by calendar date with the time dropped. Example:
                // Friday to the next Monday counts only Friday, giving 1.
                DateTime a = FromDays(Math.Min(start, end)).Date;
                DateTime b = FromDays(Math.Max(start, end)).Date;
                int count = 0;
                for (DateTime d = a; d < b; d = d.AddDays(1))
                    if (d.DayOfWeek != DayOfWeek.Saturday && d.DayOfWeek != DayOfWeek.Sunday) count++;
                days = end >= start ? count : -count;
            }
            // Divides by the unit's size in days: 14 days gives 2 in "w" and 336 in "h".
            return days / AdjustDatePartToDays(1, unit);
        }

        public static int GetIso8601WeekOfYear(DateTime time)
        {
            // In ISO weeks, week 1 holds the year's first Thursday, so the result runs from 1 to
            // 53.
            return ISOWeek.GetWeekOfYear(time);
        }
    }
}
