using Synotec.Common;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Mobile.Data;
using Synotec.Mobile.Http;
using Synotec.Mobile.Workers;
using Synotec.Mobile.Abstraction;
using Synotec.Common.Utils;
using Synotec.Mobile.Models;
using Synotec.Mobile.UI;
using IdentityModel.OidcClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Claims;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using ServiceStack;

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
		private Action _passwordChanged;
		private string _newPassword;

		#endregion

		#region Protected Methods
		protected override void InitialiseModel(object[] parameters)
		{
			this.Page = new LoginVPage();
			// From the settings' change password ([done, 1, new password]): the current password
			// signs in and the service takes the new one.
			if (parameters != null && parameters.Length > 2 && parameters[1] is int action && action == 1)
			{
				this._passwordChanged = parameters[0] as Action;
				this._newPassword = parameters[2] as string;
			}
			// The user last signed in (from the users store) is the one a PIN sign-in is for.
			this.Model = AppConfig.User ?? AppUser.GetUsersInOrderOfLastSync().FirstOrDefault() ?? new AppUser();
			this._appUser = this.Model;
			var appSettings = AppConfig.Settings;
			// Only an explicit true enables PIN login; missing settings leave it off.
			this._usePin = appSettings?.UsePin == true;
			this._realm = appSettings?.DefaultRealm;
			// Data is cleared when the stored settings hash differs from the hash of the current
			// profile's settings.
			this._clearData = appSettings?.HashCode != appSettings?.DataHashCode;
			if (this._usePin && this._appUser.PinLogin)
			{
				// don't clear data if using a pin login
				this._clearData = false;
			}
		}

		protected override void InitialisePage()
		{
			// &= can only hide a picker: one already hidden stays hidden, and one with a single
			// item or none is hidden.
			var strings = AppStrings.Current;
			if (strings != null)
			{
				this.Page.Translations.ApplyItemsSource(strings.GetTranslationNames().Select(n => new VPickerItem { Text = n }).ToList());
				this.Page.Translations.SelectionChanged = p => strings.SetTranslation(p.SelectedIndex);
			}
			this.Page.Contexts.ApplyItemsSource((this._providers ?? new List<ProviderData>()).Select(p => new VPickerItem { Text = p.Name }).ToList());
			this.Page.Translations.Visible &= this.Page.Translations.Items.Count() > 1;
			this.Page.Contexts.Visible &= this.Page.Contexts.Items.Count() > 1;
			this.Page.EmailBox.Text = this._appUser.EmailAddress;
			this.Page.LoginBtn.Tapped = e => this.LoginTapped(null);
			this.Page.DemoBtn.Tapped = e => this.DemoTapped(null);
			this.Page.ForgotPasswordBtn.Tapped = e => this.ForgotPasswordTapped();
			// "New user" leads back to the password sign-in (PinLoginPR), so it has no use here.
			this.Page.UserBtn.Visible = false;
		}

		protected override void InitialiseNavBar()
		{
			// Hidden before the base call, so base setup runs with the bar already hidden.
			this.Page.NavBar.Visible = false;
			base.InitialiseNavBar();
		}

		#endregion

		#region PagePresenter Overrides

		public override void OnResume()
		{
			// With PIN login enabled for a user with a PIN, resuming goes to the PIN page and skips
			// the base resume (a password change signs in with the password).
			if (this._usePin && this._appUser.PinLogin && this._passwordChanged == null)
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
			this.DisplayBox("Make Selection", "Login to demo using:", b => {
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
			}, "Customer", "Sales Rep");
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
			this.ShowLoading();
			// make our login service call
			var loginReq = new LoginMethodTx
			{
				Email = this.Page.EmailBox.Text,
				SelectedProviderId = this.SelectedContext(),
				CallbackUrl = this.GetRedirectUri()
			};
			this._selectedContextId = loginReq.SelectedProviderId;

			Execute(
				() => this.CallSaveAsync<LoginMethodTxResponse>(loginReq,
					this.LoginMethodCallback,
					this.LoginMethodError,
					() => this.HideLoading()), execptionHandler: this.LoginHttpException);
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
				NewPassword = this._newPassword,
				SelectedProviderId = this.SelectedContext(),
				DeviceId = AppUser.GetUsersInOrderOfLastSync(this.Page.EmailBox.Text, this.Page.PasswordBox.Text).FirstOrDefault()?.DeviceIdPlain ?? Guid.NewGuid(),
				AccessKey = AppSettings.AuthenticationGUID
			};

			// call our service
			Execute(
				() => this.CallSaveAsync<LoginTxResponse>(req,
					this.LoginCallback,
					this.LoginError,
					() => this.HideLoading()), execptionHandler: this.LoginHttpException);
		}

		private void ForgotPasswordTapped()
		{
			var email = this.Page.EmailBox.Text;
			if (!string.IsNullOrEmpty(email) && SharedUtils.IsValidEmail(email))
			{
				this.ForgotPassword(email);
			}
			else
			{
				// A red box marks the email box as the field to correct.
				this.Page.EmailBox.BgColor = "Red";
				this.ShowMessageAsync(AppConfig.AppName, "You must enter a valid email address before you can log in");
			}
		}

		/// <summary>
		/// Asks the service to send the user a password reset (loginreset); its message is shown.
		/// </summary>
		private void ForgotPassword(string email)
		{
			this.ShowLoading();
			var req = new LoginResetTx { Email = email, ProviderId = this.SelectedContext() };
			Execute(
				() => this.CallSaveAsync<LoginResetTxResponse>(req,
					r => this.ShowMessageAsync(AppConfig.AppName, r.Message),
					(r, ex) => this.ShowMessageAsync(AppConfig.AppName, r?.Message ?? "There are connection issues with the server"),
					() => this.HideLoading()), execptionHandler: this.LoginHttpException);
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
				this.ShowMessageAsync("Login failed to complete because:", this._contentManager.GetString(result.FailReason));
				return;
			}

			// Providers are stored before the SAML check, so they are kept even when no external
			// flow starts.
			this._providers = result.Providers;
			this.Page.Contexts.ApplyItemsSource((this._providers ?? new List<ProviderData>()).Select(p => new VPickerItem { Text = p.Name }).ToList());
			this.Page.Contexts.Visible = this.Page.Contexts.Items.Count() > 1;

			// External login needs the service's OIDC configuration: without it the direct method
			// signs in with the password (LoginStep2); without device support this method does nothing more.
			var samlLogin = result.Method == LoginAuthMethod.Oidc && result.OidcConfig != null;

			if (!samlLogin)
			{
				this.LoginStep2();
			}
			else if (CrossOidcClient.IsSupported())
			{
				// The provider named by the service's OIDC configuration signs the user in.
				var first = result.OidcConfig;
				if (!string.IsNullOrEmpty(first.Authority))
				{
					this._authType = first.AuthType;
					this._authority = first.Authority;

					// initialise our client
					this._oidcClient = CrossOidcClient.Create(this.DefaultHttpOptions, first.ClientId, first.ClientSecret, response: ResponseMode.Query);

					// The returned state is kept in _state because ProcessResponseAsync needs this
					// same state when the provider redirects back through OnIncomingAppLink.
					this._state = await this._oidcClient.PrepareLoginAsync(extraParameters: new Dictionary<string, string>
					{
						["scope_username"] = this.Page.EmailBox.Text,
						["scope_context_id"] = this.SelectedContextId.ToString()
					});

					// The login result comes back later as an app link, not through this method.
					CrossAuthentication.OpenUrl(this._state.StartUrl, this.GetRedirectUri());

					this.HideLoading();
				}
				else
				{
					this.logger.LogError($"No external provider was available to complete authentication");
					this.ShowMessageAsync("", $"An error occured logging in ({result.FailReason})");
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
			if (result?.FailReason != null)
			{
				this.ShowMessageAsync("Login failed to complete because:", this._contentManager.GetString(result.FailReason));
				return;
			}
			this.ShowMessageAsync(null, "There are connection issues with the server (Login Method)");
		}
		#endregion

		#region Response Processing

		private void AppSettingsCallback(AppSettingsTxResponse result)
		{
			this.HideLoading();
			var settings = AppConfig.Settings;
			settings.DemoEnabled = result.DemoEnabled;
			settings.ForgotPasswordEnabled = result.ForgotPasswordEnabled;
			if (result.NewTranslationJsv != null)
			{
				AppStrings.Current?.StoreTranslationJsv(result.NewTranslationJsv);
			}
			settings.TranslationETag = result.TranslationETag ?? settings.TranslationETag;
			settings.UsePin = result.UsePin;
			settings.DefaultRealm = result.DefaultRealm;
			settings.HashCode = result.HashCode;
			settings.Save();
			this.IsModelReady = true;
			this.ShowMessageAsync(null, "This user must reset their password");
		}

		private void AppSettingsError(AppSettingsTxResponse result, Exception ex)
		{
			this.ShowMessageAsync(null, "There are connection issues with the server");
		}

		private void LoginCallback(LoginTxResponse result)
		{
			if (result?.FailReason != null)
			{
				this.ShowMessageAsync("Login failed to complete because:", this._contentManager.GetString(result.FailReason));
				return;
			}

			bool runLoginBits = StoreUser(result, this.Page.PasswordBox.Text);
			this._appUser = AppConfig.User;
			if (this._passwordChanged != null)
			{
				// The service holds the new password: the user's file key and ids are kept under
				// it, and the settings screen is told and shown again.
				UpdateApplication(this._appUser, t => t.ApplyNewPassword(this._newPassword));
				this._passwordChanged();
				this.ExitPage();
				return;
			}
			// Realm comparison ignores case. On a change, IsModelReady is set only once the
			// settings arrive in AppSettingsCallback.
			if (result.Realm.EqualsCaseInsensitive(this._realm) is false)
			{
				// realm has changed reload app settings
				this.ShowLoading();
				var appSettingsRequest = new AppSettingsTx { TranslationsTag = AppConfig.Settings.TranslationETag };
				this.CallSaveAsync<AppSettingsTxResponse>(appSettingsRequest,
					this.AppSettingsCallback,
					this.AppSettingsError,
					() => this.HideLoading());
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
			else
			{
				this.PostRunLoginBits(false);
			}
		}

		/// <summary>
		/// Stores the signed-in user (a new one added, a known one updated), makes it the
		/// signed-in user with the service's access key, and tells whether the login steps run.
		/// </summary>
		public static bool StoreUser(LoginTxResponse result, string password)
		{
			bool runLoginBits = false;
			// The provider signed in to is stored, so the user becomes current with it.
			if (result.Provider != null)
				Provider.FromDownload(result.Provider);
			// A stored user matches only on both Id and instance URL, so the same Id on another
			// instance is added as a new user.
			AppUser existing = AppUser.GetUsersInOrderOfLastSync(result.User.Email, password).FirstOrDefault(t => t.Id == result.User.UserId && t.InstanceUrl == AppConfig.Settings.ApiServiceUrl);
			if (existing == null)
			{
				runLoginBits = true;
				// add new user
				UpdateApplication(new AppUser { DeviceIdPlain = result.User.DeviceId }, t =>
				{
					t.Initialise(password);
					t.FromLoginTx(result);
					t.InstanceUrl = AppConfig.Settings.ApiServiceUrl;
					t.ValidTo = result.User.ValidTo;
				});
			}
			else
			{
				// Login setup is rerun only when the access key or the validity date has changed.
				if (AppSettings.AuthenticationGUID != result.User.AccessKey || existing.ValidTo != result.User.ValidTo)
				{
					runLoginBits = true;
				}

				// update exisiting user
				UpdateApplication(existing, t =>
				{
					// A server login turns off PIN login and drops the stored PIN hash.
					t.PinLogin = false;
					t.PinHash = null;
					// specifics that come back from server need to be updated on this user; its
					// secured values stay under the password it signed in with
					t.Password = password;
					t.FromLoginTx(result);
					t.InstanceUrl = AppConfig.Settings.ApiServiceUrl;
					t.ValidTo = result.User.ValidTo;
				});
			}

			AppSettings.AuthenticationGUID = result.User.AccessKey;
			return runLoginBits;
		}

		private void LoginError(LoginTxResponse result, Exception ex)
		{
			// A refused login answers with the reason; only a call that got no answer is a
			// connection issue.
			if (result?.FailReason != null)
			{
				this.ShowMessageAsync("Login failed to complete because:", this._contentManager.GetString(result.FailReason));
				return;
			}
			this.ShowMessageAsync("Login Error", "There are connection issues with the server");
		}

		private void PostRunLoginBits(bool runLoginBits)
		{
			this.HideLoading(0);
			// The portal is reloaded only when login setup ran; navigation to the portal always
			// follows.
			if (runLoginBits)
			{
				this.ReloadPortal();
			}
			// With PIN sign-in on, the user sets its PIN on the PIN page, which then opens the portal.
			if (AppConfig.Settings?.UsePin == true)
			{
				GotoPage<PinLoginPR>(false);
				return;
			}
			GotoPortal();
		}

		private void RunLoginBitsFailed()
		{
			this.ShowMessageAsync("Login Bits Fail", "Data service DoLoginBits has raise error");
		}
		#endregion

		#region Processing

		void LoginFailed(string message)
		{
			this.logger.LogError(message);
			this.ShowMessageAsync("Authentication Error", message);
		}

		private void LoginHttpException(Exception ex)
		{
			this.logger.LogError("Login Method failed {0}", ex.Message);
			this.ShowMessageAsync("", "An error occured logging in");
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
				this.ShowLoading();
				var tsk = CrossExternalAuth.GetAuthenticationToken(this.GetAuthority(), "login");
				this.HideLoading();

				if (tsk.IsFailedOrNotSuccess())
				{
					this.logger.LogError($"Authentication Error: {tsk.Exception.Format()}");
					this.ShowMessageAsync("Authentication Error", $"{tsk.Exception.Format()}");
				}
				else
				{
					// A cancelled task becomes the literal "Canceled" and a null result an empty
					// string; either one is sent as saml_login_url.
					string result = tsk.IsCanceled ? "Canceled" : tsk.Result ?? "";
					UriBuilder ub = new UriBuilder(authority.Scheme + ":" + url);
					if (ub.Query.StartsWithCaseInsensitive("?"))
					{
						// UriBuilder.Query includes the leading '?' and the setter adds one back,
						// so it is trimmed before appending. Without an existing query nothing is
						// appended.
						ub.Query = ub.Query.TrimStart('?') + $"&saml_login_url={WebUtility.UrlEncode(result)}";
					}
					loginUrl = this.CreateResetUrl(loginUrl, true);
					// _oidcClient and _state are set only in LoginMethodCallback. A link that comes
					// with no login prepared, as after a restart, is refused here.
					if (this._oidcClient == null || this._state == null)
					{
						this.logger.LogError("Authentication Error: no login was started");
						this.ShowMessageAsync("Authentication Error", "No login was started, please log in again");
						return;
					}
					LoginResult loginResult = await this._oidcClient.ProcessResponseAsync(ub.ToString(), this._state);
					if (loginResult.IsError)
					{
						this.logger.LogError($"Authentication Error: {loginResult.Error}");
						this.ShowMessageAsync("Authentication Error", $"{loginResult.Error}");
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
							AccessKey = loginResult.AccessToken,
							OidcSession = loginResult.IdentityToken
						};

						// now lets validate against the service
						Execute(() => this.CallSaveAsync<LoginTxResponse>(reqTx,
							this.LoginCallback,
							this.LoginError,
							() => this.HideLoading()), execptionHandler: this.LoginHttpException);
					}
				}
			}
		}

		#endregion

		#region Presenter Helpers

		/// <summary>
		/// The logger and content calls of this page are this presenter's own helpers below.
		/// </summary>
		private LoginPR logger => this;
		private LoginPR _contentManager => this;

		private bool IsModelReady
		{
			set { this.IsReady = value; }
		}

		/// <summary>
		/// The text for a content key; the key itself when no translation holds it.
		/// </summary>
		private string GetString(string key)
		{
			string text = null;
			try
			{
				AppStrings.Current?.GetAllStrings()?.TryGetValue(key, out text);
			}
			catch (KeyNotFoundException)
			{
			}
			return string.IsNullOrEmpty(text) ? key : text;
		}

		/// <summary>
		/// The portal's provider is read again once the login steps have run.
		/// </summary>
		private void ReloadPortal()
		{
			AppConfig.ReloadProvider();
		}


		private string _authority;
		private string _viewError;

		/// <summary>
		/// The OIDC client's options: the provider named by the service, returning to this app.
		/// </summary>
		private OidcClientOptions DefaultHttpOptions => new OidcClientOptions
		{
			Authority = this._authority,
			RedirectUri = this.GetRedirectUri(),
			Scope = "openid profile email",
			LoadProfile = true
		};

		/// <summary>
		/// The app link the provider's page returns to.
		/// </summary>
		private string GetRedirectUri()
		{
			return $"{AppConfig.AppCode}://login";
		}

		/// <summary>
		/// The authority of the app links that carry a sign-in answer.
		/// </summary>
		private Uri GetAuthority()
		{
			return new Uri(this.GetRedirectUri());
		}

		/// <summary>
		/// The address a sign-in starts again from: with reset, without the answer's query.
		/// </summary>
		private string CreateResetUrl(string url, bool reset)
		{
			return reset ? url.Split('?')[0] : url;
		}

		/// <summary>
		/// The provider picked on the page; the user's own when none is.
		/// </summary>
		private int SelectedContext()
		{
			var index = this.Page.Contexts.SelectedIndex;
			return this._providers != null && index >= 0 && index < this._providers.Count ? this._providers[index].Id : this._appUser.ProviderId;
		}

		private void LogError(string message, params object[] args)
		{
			Serilog.Log.Error(message, args);
		}

		/// <summary>
		/// Email and password are required before anything is sent.
		/// </summary>
		private void ValidateView()
		{
			this._viewError = RequiredFieldMissing(this.Page.EmailBox.Text, this.Page.PasswordBox.Text);
		}

		/// <summary>
		/// The message for the first empty field of email and password; null when both are given.
		/// </summary>
		public static string RequiredFieldMissing(string email, string password)
		{
			return string.IsNullOrWhiteSpace(email) ? "You must enter your email address"
				: string.IsNullOrEmpty(password) ? "You must enter your password"
				: null;
		}

		private bool IsViewValid()
		{
			if (this._viewError != null)
			{
				this.ShowMessageAsync(AppConfig.AppName, this._viewError);
			}
			return this._viewError == null;
		}

		private void ShowLoading(string message = null)
		{
			this.Page.LoadingIndicator.Message = message ?? "Logging in...";
			this.Page.LoadingIndicator.Show();
		}

		private void HideLoading(int delay = 0)
		{
			// A page already left (a password change exits it) dismissed its indicator on release.
			this.Page?.LoadingIndicator.Dismiss();
		}

		private void ShowMessageAsync(string title, string message)
		{
			Dialogs.ShowAlert(message, title ?? AppConfig.AppName, "OK");
		}

		/// <summary>
		/// Offers the options; the chosen one's index reaches selected.
		/// </summary>
		private void DisplayBox(string title, string message, Action<int> selected, string option1, string option2)
		{
			this.Page.Dialog.Title = title;
			this.Page.Dialog.Message = message;
			this.Page.Dialog.Option1 = option1;
			this.Page.Dialog.Option2 = option2;
			this.Page.Dialog.OptionSelected = selected;
			this.Page.Dialog.Show();
		}

		/// <summary>
		/// Applies the change to the user, stores it and makes it the signed-in user.
		/// </summary>
		private static void UpdateApplication(AppUser user, Action<AppUser> change)
		{
			change(user);
			user.Upsert();
			AppConfig.SetUser(user);
		}

		/// <summary>
		/// Runs the action, handing a failure to the handler.
		/// </summary>
		private async void Execute(Func<Task> action, Action<Exception> execptionHandler)
		{
			try
			{
				await action();
			}
			catch (Exception ex)
			{
				execptionHandler(ex);
			}
		}

		/// <summary>
		/// Sends the request off the calling thread; the answer goes to callback, or to error with
		/// the service's answer (when it gave one) for a call that failed, then always runs.
		/// </summary>
		private async Task CallSaveAsync<TResp>(object request, Action<TResp> callback, Action<TResp, Exception> error, Action always)
		{
			Exception exception = null;
			var response = await Task.Run(() => CallService<TResp>(request, out exception));
			try
			{
				if (exception == null)
				{
					callback(response);
				}
				else
				{
					error(response, exception);
				}
			}
			finally
			{
				always?.Invoke();
			}
		}

		/// <summary>
		/// Calls the service at the request's route (ServiceClient takes the route's verb; a
		/// GET-only route carries the request's fields in the query). A refused call answers the
		/// service's answer (or default) and hands the failure back.
		/// </summary>
		public static TResp CallService<TResp>(object request, out Exception exception)
		{
			exception = null;
			var route = (ServiceStack.ServiceHost.RouteAttribute)request.GetType().GetCustomAttributes(typeof(ServiceStack.ServiceHost.RouteAttribute), true).First();
			var url = AppConfig.Settings.ApiServiceUrl + route.Path + ServiceClient.GetServiceClientParams();
			try
			{
				if (string.Equals(route.Verbs, "GET", StringComparison.OrdinalIgnoreCase))
				{
					foreach (var p in request.GetType().GetProperties().Where(p => p.Name != "AccessKey"))
					{
						var value = p.GetValue(request);
						if (value != null)
						{
							url += "&" + p.Name + "=" + Uri.EscapeDataString(value is DateTime d ? d.ToString("o") : value.ToString());
						}
					}
					return ServiceClient.Send<TResp>(ServiceClient.ReqType.Get, url, null);
				}
				return ServiceClient.Send<TResp>(ServiceClient.ReqType.Put, url, request);
			}
			catch (WebException e) when (e.Response != null)
			{
				exception = e;
				using (var reader = new System.IO.StreamReader(e.Response.GetResponseStream()))
				{
					return ServiceStack.Text.JsonSerializer.DeserializeFromString<TResp>(reader.ReadToEnd());
				}
			}
			catch (Exception e)
			{
				exception = e;
				return default(TResp);
			}
		}

		/// <summary>
		/// The first sync of the signed-in user: content, tasks and data sources queued as
		/// transfers and run, and the notification poll started. When settings changed since the
		/// stored data was fetched, the content is fetched whole again.
		/// </summary>
		private void DoLoginBits(string accessKey, bool clearData)
		{
			try
			{
				QueueFirstSync(accessKey, clearData);
				AppConfig.DeviceInfo?.RestartNotificationPolling();
				// A run already going takes the queued transfers too, so the portal opens at once.
				if (TransferWorker.IsRunning)
				{
					this.ScreenRun(() => this.PostRunLoginBits(true));
				}
				else
				{
					TransferWorker.Start(() => this.ScreenRun(() => this.PostRunLoginBits(true)), Transfer.PRIORITY_BG_LOW);
				}
			}
			catch (Exception ex)
			{
				this.LogError("Login bits failed {0}", ex.Message);
				this.RunLoginBitsFailed();
			}
		}

		/// <summary>
		/// Queues the first sync of the signed-in user: content, tasks and data sources.
		/// </summary>
		public static void QueueFirstSync(string accessKey, bool clearData)
		{
			AppSettings.AuthenticationGUID = accessKey;
			if (clearData)
			{
				AppConfig.User.LastContentCheck = DateTime.MinValue;
				AppConfig.User.LastTaskCheck = DateTime.MinValue;
				AppConfig.User.Upsert();
				AppConfig.Settings.DataHashCode = AppConfig.Settings.HashCode;
				AppConfig.Settings.Save();
			}
			TransferScheduler.UserContentSearch(Transfer.PRIORITY_REALTIME);
			TransferScheduler.UserTaskSearch(Transfer.PRIORITY_REALTIME);
			TransferScheduler.AllDataSourceUpdates();
		}

		/// <summary>
		/// Opens the signed-in user's start screen; without one stored here, the icon board.
		/// </summary>
		internal static void GotoPortal()
		{
			var startKey = AppConfig.User.StartScreenKey;
			if (startKey != Guid.Empty && Screen.GetLatest<Screen>(startKey) != null)
			{
				AppConfig.Navigation.OpenScreen(startKey, null);
				return;
			}
			AppConfig.Navigation.Navigate(AppView.IconBoard, new object[0]);
		}

		/// <summary>
		/// Shows the page of the presenter T, handed to the navigation as the view's presenter.
		/// </summary>
		private void GotoPage<T>(bool addToStack) where T : IPagePresenter, new()
		{
			var mapping = AppConfig.Navigation.ViewMap.FirstOrDefault(m => m.PresenterType == typeof(T));
			AppConfig.Navigation.Navigate(mapping?.AppView ?? AppView.Login, new object[] { new T(), addToStack });
		}

		#endregion
	}

	/// <summary>
	/// Text and task checks the sign-in steps use.
	/// </summary>
	public static class LoginExtensions
	{
		public static bool EqualsCaseInsensitive(this string text, string other)
		{
			return string.Equals(text, other, StringComparison.OrdinalIgnoreCase);
		}

		public static bool StartsWithCaseInsensitive(this string text, string start)
		{
			return text.StartsWith(start, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// The text after the first marker; all of it when the marker is not there.
		/// </summary>
		public static string KeepAfter(this string text, string marker)
		{
			var i = text.IndexOf(marker, StringComparison.Ordinal);
			return i < 0 ? text : text.Substring(i + marker.Length);
		}

		/// <summary>
		/// A task that failed or has not completed.
		/// </summary>
		public static bool IsFailedOrNotSuccess(this Task task)
		{
			return task.IsFaulted || !task.IsCompleted;
		}

		public static string Format(this Exception e)
		{
			return e?.GetBaseException().Message;
		}
	}
}
