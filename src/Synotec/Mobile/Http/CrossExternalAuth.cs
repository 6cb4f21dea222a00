using System;
using System.Threading.Tasks;

namespace Synotec.Mobile.Http
{
	/// <summary>
	/// The address of the identity provider's sign-in endpoint, handed back to the provider with
	/// the answer it redirected with.
	/// </summary>
	public static class CrossExternalAuth
	{
		/// <summary>
		/// The endpoint named by path under the authority; a faulted task when they form no
		/// address.
		/// </summary>
		public static Task<string> GetAuthenticationToken(Uri authority, string path)
		{
			try
			{
				return Task.FromResult(new Uri(authority, path).AbsoluteUri);
			}
			catch (Exception e)
			{
				return Task.FromException<string>(e);
			}
		}
	}
}
