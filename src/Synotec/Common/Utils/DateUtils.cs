/*
 * Defines fixed DateTime sentinel values and a static class of DateTime, TimeZoneInfo and string
 * extension methods. Callers can invoke them on an instance, as in dt.TrimToSeconds().
 */
using System;
namespace Synotec.Common.Utils
{
    public static class DateUtils
    {
        /// <summary>
        /// The sentinels are ordered Never (1981) &lt; LongAgo (1990) &lt; SystemStart (2012) &lt;
        /// EndOfTime (2049). These four are each one second past midnight with DateTimeKind.Utc.
        /// </summary>
        public static readonly DateTime EndOfTime = new DateTime(2049, 12, 1, 0, 0, 1, DateTimeKind.Utc);
        public static readonly DateTime SystemStart = new DateTime(2012, 1, 1, 0, 0, 1, DateTimeKind.Utc);
        public static readonly DateTime LongAgo = new DateTime(1990, 1, 1, 0, 0, 1, DateTimeKind.Utc);
        public static readonly DateTime Never = new DateTime(1981, 1, 1, 0, 0, 1, DateTimeKind.Utc);
        /// <summary>
        /// Unlike the other sentinels, this one is exactly midnight with DateTimeKind.Unspecified.
        /// Code that compares Kind, or converts between local time and UTC, treats it differently
        /// from the UTC values.
        /// </summary>
        public static readonly DateTime IrrelevantDateTime = new DateTime(1980, 1, 1, 0, 0, 0, DateTimeKind.Unspecified);
        public static DateTime FirstOfThisMonthUTC()        
        {
            return default(DateTime);
        }

        public static DateTime ToFirstOfMonthUTC(this DateTime utcNow)
        {
            return default(DateTime);
        }

        public static DateTime FirstOfMonthUTC(int year, int month)
        {
            return default(DateTime);
        }

        /// <summary>
        /// The optional parameters default to 0 here and to false for checkKind below, so callers
        /// may omit them.
        /// </summary>
        public static bool HasHappened(this DateTime utcTime, int olderThanSecs = 0)
        {
            return true;
        }

        public static bool EqualsToTheDay(this DateTime date1, DateTime date2, bool checkKind = false)
        {
            return true;
        }

        public static bool EqualsToTheMinute(this DateTime date1, DateTime date2, bool checkKind = false)
        {
            return true;
        }

        public static bool EqualsToTheSecond(this DateTime date1, DateTime date2, bool checkKind = false)
        {
            return true;
        }

        public static bool EqualsToTheMillisecond(this DateTime date1, DateTime date2, bool checkKind = false)
        {
            return true;
        }

        public static bool GreaterThanToTheDay(this DateTime date1, DateTime date2, bool checkKind = false)
        {
            return true;
        }

        public static bool GreaterThanOrEqualToTheDay(this DateTime date1, DateTime date2, bool checkKind = false)
        {
            return true;
        }

        public static bool LessThanToTheDay(this DateTime date1, DateTime date2, bool checkKind = false)
        {
            return true;
        }

        public static bool LessThanOrEqualToTheDay(this DateTime date1, DateTime date2, bool checkKind = false)
        {
            return true;
        }

        public static long SafeTicks(this DateTime dt)
        {
            return default(long);
        }


        public static DateTime NormaliseLastUpdated(this DateTime lastUpdated)
        {
            return default(DateTime);
        }

        public static DateTime NormaliseSSDateToUTC(this DateTime requestVal)
        {
            return default(DateTime);
        }

        public static string AsETag(this DateTime dt)
        {
            return default(string);
        }


        public static DateTime FromTimeZoneTime(this DateTime dateTimeToOffset, double timeZoneOffSet)
        {
            return default(DateTime);
        }

        public static DateTime ToTimeZoneTime(this DateTime dateTimeToOffset, double timeZoneOffSet)
        {
            return default(DateTime);
        }

        public static int GetTimeZoneOffsetMinutes(this TimeZoneInfo tz)
        {
            return default(int);
        }


        public static DateTime FromISO8601String(this string utcTime)
        {
            return default(DateTime);
        }

        public static string ToISO8601DateTime(this DateTime utcTime)
        {
            return default(string);
        }

        public static string ToISO8601Time(this DateTime utcTime)
        {
            return default(string);
        }

        public static string ToISO8601Date(this DateTime utcTime)
        {
            return default(string);
        }


        public static double? GetDurationInSec(DateTime date1, DateTime date2)
        {
            return default(double?);
        }


        public static DateTime StartOfDay(this DateTime theDate)
        {
            return default(DateTime);
        }

        public static DateTime EndOfDay(this DateTime theDate)
        {
            return default(DateTime);
        }

        public static DateTime StartOfWeek(this DateTime dt, DayOfWeek dayToBeConsideredStartOfWeek = DayOfWeek.Sunday)
        {
            return default(DateTime);
        }

        public static DateTime CombineDateAndTime(DateTime datePart, DateTime timePart)
        {
            return default(DateTime);
        }

        public static DateTime TrimToSeconds(this DateTime dt)
        {
            return default(DateTime);
        }

        public static DateTime TrimToMinutes(this DateTime dt)
        {
            return default(DateTime);
        }

        public static DateTime TrimToHours(this DateTime dt)
        {
            return default(DateTime);
        }
    }
}
