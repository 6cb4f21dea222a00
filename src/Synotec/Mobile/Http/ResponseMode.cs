namespace Synotec.Mobile.Http
{
	/// <summary>
	/// How the identity provider hands the sign-in answer back to the redirect address.
	/// </summary>
	public enum ResponseMode
	{
		/// <summary>In the redirect address's query.</summary>
		Query,
		/// <summary>As a form posted to the redirect address.</summary>
		FormPost
	}
}
