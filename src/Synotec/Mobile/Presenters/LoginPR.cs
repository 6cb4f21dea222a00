using Synotec.Common;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Common.ServiceModel.Shared;
using Synotec.Mobile.Data;
using Synotec.Mobile.Http;
using Synotec.Mobile.Models;
using Synotec.Mobile.UI;
using IdentityModel.OidcClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Claims;

namespace Synotec.Mobile.Presenters
{
	public partial class LoginPR : PagePresenterBase<AppUser, LoginVPage>
	{
		#region Private Fields

		private string _realm;
		private OidcClient _oidcClient;
		private AuthorizeState _state;
		private bool _clearData;
		private bool _runLoginBits;
		private bool _usePin;
		private List<ProviderData> _providers;
		private int _selectedContextId;
		public int SelectedContextId { get { return _selectedContextId; } }
		private AppUser _appUser;
		private string _userCode;
		private AuthType _authType;

		#endregion

		#region Protected Methods
		protected override void InitialiseModel(object[] parameters)
		{
			var appSettings = (AppSettingsTxResponse)App.Current.AppSettings;
			// Only an explicit true enables PIN login; missing settings leave it off.
			this._usePin = appSettings?.UsePin == true;
			this._realm = appSettings?.DefaultRealm;
			// Data is cleared when the stored settings hash differs from the hash of the current
			// profile's settings.
			this._clearData = appSettings?.HashCode != AppSettingsExtensions.HashCodeSettings(User.GetConnectionDetails().Profile);
			if (this._usePin && this.User.PinLogin)
			{
				// don't clear data if using a pin login
				this._clearData = false;
			}
		}

		protected override void InitialisePage()
		{
			// &= can only hide a picker: one already hidden stays hidden, and one with a single
			// item or none is hidden.
			this.Page.Translations.IsVisible &= this.Page.Translations.Items.Count > 1;
			this.Page.Contexts.IsVisible &= this.Page.Contexts.Items.Count > 1;
			this.Page.PasswordBox.IgnoreChanges = true;
		}

		protected override void InitialiseNavBar()
		{
			// Hidden before the base call, so base setup runs with the bar already hidden.
			this.Page.NavigationBar.IsVisible = false;
			base.InitialiseNavBar();
		}

		#endregion

		#region PagePresenter Overrides

		public override void OnResume()
		{
			// With PIN login enabled, resuming always goes to the PIN page and skips the base
			// resume.
			if (this._usePin)
			{
				GotoPage<PinLoginPR>(false);
				return;
			}

			base.OnResume();
		}

		#endregion

		#region UI Events
		public void DemoTapped(object parameter)
		{
			// DisplayBox returns the chosen option's index: 0 is Customer, 1 is Sales Rep. Any
			// other value leaves both boxes unchanged.
			var b = this.NavigationService.DisplayBox("Make Selection", "Login to demo using:", "Customer", "Sales Rep");
			if (b == 0)
			{
				this.Page.EmailBox.Text = "demo_customer@demo.example";
				this.Page.PasswordBox.Text = "DEMO_PASSWORD";
			}
			else if (b == 1)
			{
				this.Page.EmailBox.Text = "demo_rep@demo.example";
				this.Page.PasswordBox.Text = "DEMO_PASSWORD";
			}
		}

		public void LoginTapped(object parameter)
		{
			this.LoginStep1();
		}
		#endregion

		#region Login Event Steps

		/// <summary>
		/// Asks the service which login method applies to this user and context. No password is
		/// sent in this step.
		/// </summary>
		public void LoginStep1()
		{
			// enforce required fields
			this.ValidateView();
			// dont proceed if view not valid
			if (!this.IsViewValid())
			{
				return;
			}

			// show our loading box
			this.NavigationService.ShowLoading();
			// make our login service call
			var loginReq = new LoginMethodTx
			{
				Email = this.Page.EmailBox.Text,
				SelectedProviderId = this.Page.Contexts.SelectedValue?.ToInt() ?? this._appUser.FindDefaultContext(),
				CallbackUrl = this.GetRedirectUri()
			};

			Execute(
				() => this.CallSaveAsync<LoginMethodTxResponse>(loginReq,
					this.LoginMethodCallback,
					this.LoginMethodError,
					() => this.NavigationService.HideLoading()), execptionHandler: this.LoginHttpException);
		}

		/// <summary>
		/// Password login. The context comes only from the picker, with no default-context
		/// fallback.
		/// </summary>
		public void LoginStep2()
		{
			var req = new LoginTx
			{
				Email = this.Page.EmailBox.Text,
				Password = this.Page.PasswordBox.Text,
				SelectedProviderId = this.Page.Contexts.SelectedValue.ToInt(),
				AccessKey = this._appUser.UserAccessKey
			};

			// call our service
			Execute(
				() => this.CallSaveAsync<LoginTxResponse>(req,
					this.LoginCallback,
					this.LoginError,
					() => this.NavigationService.HideLoading()), execptionHandler: this.LoginHttpException);
		}

		private void ForgotPasswordTapped()
		{
			var email = this.Page.EmailBox.Text;
			if (!string.IsNullOrEmpty(email) && Validation.IsValidEmail(email))
			{
				this.ForgotPassword(email);
			}
			else
			{
				// A red border two wide marks the email box as the field to correct.
				this.Page.EmailBox.Border.BorderColor = "Red";
				this.Page.EmailBox.BorderWidth = "2";
				this.NavigationService.ShowMessage(Port.PORTAL_NAME, "You must enter a valid email address before you can log in");
			}
		}

		/// <summary>
		/// Every incoming app link is treated as an authentication callback.
		/// </summary>
		public override bool OnIncomingAppLink(string url)
		{
			this.DoAuthenticateUrlFlow(url);
			return true;
		}

		#endregion

		#region SPID login methods
		/// <summary>
		/// Call the 'login/method' within service to get the urls required for SPID and IDP login
		/// </summary>
		/// <param name="result"><see cref="LoginMethodTxResponse"/></param>
		private async void LoginMethodCallback(LoginMethodTxResponse result)
		{
			// reason for failure
			if (result?.FailReason != null)
			{
				// FailReason is a content key, looked up to get the displayed text.
				this.NavigationService.ShowMessageAsync("Login failed to complete because:", this._contentManager.GetString(result.FailReason));
				return;
			}

			// Providers are stored before the SAML check, so they are kept even when no external
			// flow starts.
			this.UpdateApplication(t =>
			{
				t.Providers = result.Providers;
			});

			// External login needs SAML and a provider list; if that or device support is missing,
			// this method does nothing more.
			var samlLogin = result.AuthType == AuthType.Saml && result.Providers != null;

			if (CrossOidcClient.IsSupported() && samlLogin)
			{
				// loop through all of the providers to find one that's auto discovery is available and this device is supported by
				var authProviders = from p in result.Providers
									where p.AutoAuthenticateMobile == true && SystemInfo.Platform.ToStringInvariant().EqualsCaseInsensitive(p.MobilePlatformSupported)
									select p;
				// A provider must allow mobile auto-authentication and name this platform,
				// compared ignoring case; the first match is used.
				if (authProviders.Any())
				{
					this._providers = result.Providers;
					this._authType = result.AuthType;
					var first = authProviders.First();

					// initialise our client
					this._oidcClient = CrossOidcClient.Create(this.DefaultHttpOptions, first.ProviderId.ToValueString(), first.ProviderSecret, response: ResponseMode.Query);

					// The returned state is kept in _state because ProcessResponseAsync needs this
					// same state when the provider redirects back through OnIncomingAppLink.
					this._state = await this._oidcClient.PrepareLoginAsync(extraParameters: new
					{
						scope_username = this.Page.EmailBox.Text,
						scope_context_id = this.SelectedContextId
					}.ToNameValueCollection());

					// The login result comes back later as an app link, not through this method.
					CrossAuthentication.OpenUrl(this._state.StartUrl, this.GetRedirectUri());

					this.NavigationService.HideLoading();
				}
				else
				{
					this.logger.LogError($"No external provider was available to complete authentication");
					this.NavigationService.ShowMessageAsync("", $"An error occured logging in ({result.FailReason})");
				}
			}
		}

		/// <summary>
		/// Called when an error occurs in the login method service call
		/// </summary>
		/// <param name="result">The service response</param>
		/// <param name="ex">Exception</param>
		private void LoginMethodError(LoginMethodTxResponse result, Exception ex)
		{
			this.NavigationService.ShowMessageAsync(null, "There are connection issues with the server (Login Method)");
		}
		#endregion

		#region Response Processing

		private void AppSettingsCallback(AppSettingsTxResponse result)
		{
			this.NavigationService.HideLoading();
			this.UpdateApplication(t =>
			{
				t.AppSettings = result;
			});
			this.IsModelReady = true;
			this.NavigationService.ShowMessageAsync(null, "This user must reset their password");
		}

		private void AppSettingsError(AppSettingsTxResponse result, Exception ex)
		{
			this.NavigationService.ShowMessageAsync(null, "There are connection issues with the server");
		}

		private void LoginCallback(LoginTxResponse result)
		{
			if (result?.FailReason != null)
			{
				this.NavigationService.ShowMessageAsync("Login failed to complete because:", this._contentManager.GetString(result.FailReason));
				return;
			}

			bool runLoginBits = false;
			// A stored user matches only on both Id and instance URL, so the same Id on another
			// instance is added as a new user.
			AppUser existing = this.User.Users.FirstOrDefault(t => t.Id == result.User.Id && t.InstanceUrl == Port.ManagerBaseUri);
			if (existing == null)
			{
				runLoginBits = true;
				// add new user
				this.UpdateApplication(t =>
				{
					t.Users.Add(result.User);
					t.BaseUri = Port.ManagerBaseUri;
					t.UseHistory.Clear();
				});
			}
			else
			{
				// Login setup is rerun only when the access key or the validity date has changed.
				if (existing.UserAccessKey != result.User.AccessKey || existing.ValidTo != result.User.ValidTo)
				{
					runLoginBits = true;
				}

				// update exisiting user
				this.UpdateApplication(t =>
				{
					// A server login turns off PIN login and drops the stored PIN hash.
					t.ActiveUser.UserAccessKey = result.User.AccessKey;
					t.ActiveUser.ValidTo = result.User.ValidTo;
					t.ActiveUser.PinLogin = false;
					t.ActiveUser.PinHash = null;
					// specifics that come back from server need to be updated on this user
					t.ActiveUser.UserType = result.User.UserType;
					t.ActiveUser.UserData = result.User.UserData;
					t.ActiveUser.ExResponses = result.User.ExResponses;
					t.ActiveUser.ExJunctions = result.User.ExJunctions;
					t.ActiveUser.Roles = result.User.Roles;
					t.ActiveUser.Claims = result.User.Claims;
					t.ActiveUser.BaseUri = result.User.BaseUri;
					t.ActiveUser.InstanceUrl = Port.ManagerBaseUri;
				});
			}

			// Realm comparison ignores case. On a change, IsModelReady is set only once the
			// settings arrive in AppSettingsCallback.
			if (result.Realm.EqualsCaseInsensitive(this._realm) is false)
			{
				// realm has changed reload app settings
				this.NavigationService.ShowLoading();
				var appSettingsRequest = new AppSettingsTx();
				this.CallSaveAsync<AppSettingsTxResponse>(appSettingsRequest,
					this.AppSettingsCallback,
					this.AppSettingsError,
					() => this.NavigationService.HideLoading());
			}
			else
			{
				this.IsModelReady = true;
			}

			if (runLoginBits)
			{
				// Runs for new users or changed keys; _clearData comes from the settings hash
				// check in InitialiseModel.
				this.DoLoginBits(result.User.AccessKey, this._clearData);
			}
		}

		private void LoginError(LoginTxResponse result, Exception ex)
		{
			this.NavigationService.ShowMessageAsync("Login Error", "There are connection issues with the server");
		}

		private void PostRunLoginBits(bool runLoginBits)
		{
			this.HideLoading(0);
			// The portal is reloaded only when login setup ran; navigation to the portal always
			// follows.
			if (runLoginBits)
			{
				this.NavigationService.ReloadPortal();
			}
			this.GotoPortal();
		}

		private void RunLoginBitsFailed()
		{
			this.NavigationService.ShowMessageAsync("Login Bits Fail", "Data service DoLoginBits has raise error");
		}
		#endregion

		#region Processing

		void LoginFailed(string message)
		{
			this.logger.LogError(message);
			this.NavigationService.ShowMessageAsync("Authentication Error", message);
		}

		private void LoginHttpException(Exception ex)
		{
			this.logger.LogError("Login Method failed {0}", ex.Message);
			this.NavigationService.ShowMessageAsync("", "An error occured logging in");
		}

		async void DoAuthenticateUrlFlow(string url)
		{
			var loginUrl = url;
			var authority = this.GetAuthority();
			// Only URLs using the authority's scheme are handled; OnIncomingAppLink still reports
			// the others as handled.
			if (url.StartsWith(authority.Scheme))
			{
				url = url.KeepAfter($"{authority.Scheme}:");
				// When what follows the scheme starts with '/', loginUrl is rebuilt from the
				// authority's scheme and host plus that path.
				if (url.StartsWith("/"))
				{
					loginUrl = authority.GetLeftPart(UriPartial.Authority) + url;
				}
				this.NavigationService.ShowLoading();
				var tsk = CrossExternalAuth.GetAuthenticationToken(this.GetAuthority(), "login");
				this.NavigationService.HideLoading();

				if (tsk.IsFailedOrNotSuccess())
				{
					this.logger.LogError($"Authentication Error: {tsk.Exception.Format()}");
					this.NavigationService.ShowMessageAsync("Authentication Error", $"{tsk.Exception.Format()}");
				}
				else
				{
					// A cancelled task becomes the literal "Canceled" and a null result an empty
					// string; either one is sent as saml_login_url.
					string result = tsk.IsCanceled ? "Canceled" : tsk.Result ?? "";
					UriBuilder ub = new UriBuilder(url);
					if (ub.Query.StartsWithCaseInsensitive("?"))
					{
						// UriBuilder.Query includes the leading '?' and the setter adds one back,
						// so it is trimmed before appending. Without an existing query nothing is
						// appended.
						ub.Query = ub.Query.TrimStart('?') + $"&saml_login_url={WebUtility.UrlEncode(result)}";
					}
					loginUrl = this.CreateResetUrl(loginUrl, true);
					// _oidcClient and _state are set only in LoginMethodCallback, so this step
					// depends on that call having prepared a login first.
					LoginResult loginResult = await this._oidcClient.ProcessResponseAsync(ub.ToString(), this._state);
					if (loginResult.IsError)
					{
						this.logger.LogError($"Authentication Error: {loginResult.Error}");
						this.NavigationService.ShowMessageAsync("Authentication Error", $"{loginResult.Error}");
					}
					else
					{
						// prepare the user payloads to be processed
						var claims = loginResult.User.Claims.ToList();
						// Claim types match ignoring case; a missing claim gives null.
						var profile = claims.Where(t => t.Type.EqualsCaseInsensitive("Login")).Select(t => t.Value).FirstOrDefault();
						var email = claims.Where(t => t.Type.EqualsCaseInsensitive("Email")).Select(t => t.Value).FirstOrDefault();
						var contextId = claims.Where(t => t.Type.EqualsCaseInsensitive("context-id")).Select(t => t.Value).FirstOrDefault();

						// External logins have no password, so a fixed "N/A" fills it. The Login
						// claim is the username and the access token is the ApiKey.
						this.Page.PasswordBox.Text = "N/A";
						this.Page.EmailBox.Text = email;
						var reqTx = new LoginTx()
						{
							Email = profile,
							Password = this.Page.PasswordBox.Text,
							SelectedProviderId = contextId.ToInt(),
							AccessKey = loginResult.AccessToken
						};

						// now lets validate against the service
						Execute(() => this.CallSaveAsync<LoginTxResponse>(reqTx,
							this.LoginCallback,
							this.LoginError,
							() => this.NavigationService.HideLoading()), execptionHandler: this.LoginHttpException);
					}
				}
			}
		}

		#endregion
	}
}
