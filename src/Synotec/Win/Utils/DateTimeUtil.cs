using System;

namespace Synotec.Win.Utils
{
    /// <summary>
    /// Time helpers of the time pickers, which hold hours and minutes only.
    /// </summary>
    public static class DateTimeUtil
    {
        /// <summary>
        /// The time without its seconds and fractions, e.g. 10:15:42 gives 10:15:00.
        /// </summary>
        public static TimeSpan ValidateSeconds(TimeSpan time)
        {
            return new TimeSpan(time.Days, time.Hours, time.Minutes, 0);
        }

        /// <summary>
        /// A typed minute held to 0..59, e.g. 75 gives 59 and -3 gives 0.
        /// </summary>
        public static int GetMinuteValue3(int minute)
        {
            return Math.Max(0, Math.Min(59, minute));
        }
    }
}
