using System;
using System.Globalization;
using Synotec.Common;

namespace Synotec.Mobile
{
	/// <summary>
	/// Dates and times as the user sees them: in local time, in the machine's short formats.
	/// </summary>
	public class DisplayDateTimeFormatter : IDateTimeFormatter
	{
		private static DateTime Local(DateTime dateTime, bool isUtc)
		{
			return isUtc ? DateTime.SpecifyKind(dateTime, DateTimeKind.Utc).ToLocalTime() : dateTime;
		}

		public string ToShortDate(DateTime dateTime, bool isUtc = true)
		{
			return Local(dateTime, isUtc).ToString("d", CultureInfo.CurrentCulture);
		}

		public string ToShortTime(DateTime dateTime, bool isUtc = true)
		{
			return Local(dateTime, isUtc).ToString("t", CultureInfo.CurrentCulture);
		}

		public string ToShortDateTime(DateTime dateTime, bool isUtc = true)
		{
			return Local(dateTime, isUtc).ToString("g", CultureInfo.CurrentCulture);
		}
	}
}
