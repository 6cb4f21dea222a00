using System;
using System.Diagnostics;

namespace Synotec.Mobile.Http
{
	/// <summary>
	/// Opens an identity provider's sign-in page in the system browser. The provider returns to
	/// the redirect address, which reaches the program as an app link.
	/// </summary>
	public static class CrossAuthentication
	{
		public static void OpenUrl(string url, string redirectUri)
		{
			Process.Start(new ProcessStartInfo(new Uri(url).AbsoluteUri) { UseShellExecute = true });
		}
	}
}
