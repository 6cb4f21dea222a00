using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using Synotec.Common;
using Synotec.Context;
using Synotec.Context.ReStore;
using Synotec.Locale;
using Synotec.Mobile.Models;
using Synotec.Mobile.Reminder;
using Synotec.Mobile.UI;
using Synotec.Serialization;
using LiteDB;

namespace Synotec.Mobile.Utils
{
	public static class AppUtils
	{
		public static StretchTransform GetStretchTransform(double x1, double x2, double y1, double y2)
		{
			// Each scale is a plain double division, e.g. (200, 100, 50, 100) gives ScaleX 2 and
			// ScaleY 0.5. A zero x2 or y2 yields Infinity or NaN rather than an exception.
			return new StretchTransform() { ScaleX = x1 / x2, ScaleY = y1 / y2 };
		}

		public static bool IsCustomProviderIcon(Provider provider, string iconName)
		{
			// A provider with no Icons list counts as having no custom icon.
			return provider.Icons?.FirstOrDefault(i => i.Matches(iconName)) != null;
		}

		public static string TextColorForBackground(string rgbHex)
		{
			// A null rgbHex throws here before the check. Non-hex digits pass this check and fail
			// later in Convert.ToByte.
			if (rgbHex.Length != 7 || rgbHex[0] != '#')
				throw new InvalidOperationException("The rgbHex value must be a # followed by 6 hex characters, e.g. #00ff2F");
			Color c = Color.FromRgb(Convert.ToByte(rgbHex.Substring(1, 2), 16), Convert.ToByte(rgbHex.Substring(3, 2), 16),
				Convert.ToByte(rgbHex.Substring(5, 2), 16));
			// The weights sum to 1, so grey gives its own level. For example, #808080 gives 128,
			// which is not above 130, so white text is returned.
			return Math.Sqrt((Math.Pow(c.R, 2) * 0.241) + (Math.Pow(c.G, 2) * 0.691) + (Math.Pow(c.B, 2) * 0.068)) > 130 ? "#000000" : "#ffffff";
		}
	}

	/// <summary>
	/// A web client that has a configurable timeout which defaults to
	/// four hours. 
	/// </summary>
	public class WebDownload : WebClient
	{
		public int Timeout { get; set; }

		/// <summary>
		/// Creates a new WebDownload with the default timeout.
		/// </summary>
		public WebDownload()
		{
			// 4 × 3600 × 1000 = 14,400,000 ms, which fits in an int.
			Timeout = 4 * 3600 * 1000;
		}

		/// <summary>
		/// Creates a new WebDownload with the specified timeout.
		/// </summary>
		/// <param name="timeout">Timeout property in milliseconds.</param>
		public WebDownload(int timeout)
		{
			Timeout = timeout;
		}

		protected override WebRequest GetWebRequest(Uri address)
		{
			var result = base.GetWebRequest(address);
			// The timeout is applied to every request this client creates.
			if (result != null)
				result.Timeout = this.Timeout;
			return result;
		}
	}
}
