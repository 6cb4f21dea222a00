using IdentityModel.OidcClient;

namespace Synotec.Mobile.Http
{
	/// <summary>
	/// Builds the OpenID Connect client (IdentityModel.OidcClient) that signs a user in through an
	/// outside identity provider.
	/// </summary>
	public static class CrossOidcClient
	{
		/// <summary>
		/// The desktop opens the provider's page in the system browser, so sign-in through a
		/// provider is always possible here.
		/// </summary>
		public static bool IsSupported()
		{
			return true;
		}

		/// <summary>
		/// A client for the provider named by the options' authority, as the given client.
		/// </summary>
		public static OidcClient Create(OidcClientOptions options, string clientId, string clientSecret, ResponseMode response = ResponseMode.Query)
		{
			options.ClientId = clientId;
			options.ClientSecret = clientSecret;
			options.ResponseMode = response == ResponseMode.FormPost
				? OidcClientOptions.AuthorizeResponseMode.FormPost
				: OidcClientOptions.AuthorizeResponseMode.Redirect;
			return new OidcClient(options);
		}
	}
}
