using System.Globalization;

namespace TorriTia
{
	/// <summary>
	/// Number parsing for answer text, as the answer classes write it.
	/// </summary>
	internal static class StringNumberExtensions
	{
		public static long ToInt(this string s)
		{
			return long.Parse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
		}

		public static double ToDouble(this string s)
		{
			return double.Parse(s.Trim(), NumberStyles.Float, CultureInfo.CurrentCulture);
		}
	}
}
