using Synotec.Mobile.Models;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Synotec.Mobile.Presenters
{
	/// <summary>
	/// Sign-in with the PIN of the user last signed in, on the sign-in page: the password box
	/// takes the PIN. A user without a PIN sets one here after a password sign-in; the password
	/// button goes back to the password sign-in.
	/// </summary>
	public class PinLoginPR : PagePresenterBase<AppUser, LoginVPage>
	{
		protected override void InitialiseModel(object[] parameters)
		{
			this.Page = new LoginVPage();
			this.Model = AppConfig.User ?? AppUser.GetUsersInOrderOfLastSync().FirstOrDefault();
		}

		protected override void InitialisePage()
		{
			// Only the PIN box and the buttons that sign in or go back to the password are used.
			this.Page.EmailBox.Text = this.Model?.EmailAddress;
			this.Page.EmailBox.Visible = false;
			this.Page.Translations.Visible = false;
			this.Page.Contexts.Visible = false;
			this.Page.DemoBtn.Visible = false;
			this.Page.ForgotPasswordBtn.Visible = false;
			this.Page.PasswordBox.Text = "";
			this.Page.LoginBtn.Tapped = e => this.LoginTapped(null);
			this.Page.UserBtn.Tapped = e => this.UserTapped(null);
		}

		protected override void InitialiseNavBar()
		{
			this.Page.NavBar.Visible = false;
			base.InitialiseNavBar();
		}

		public void LoginTapped(object parameter)
		{
			var pin = this.Page.PasswordBox.Text;
			if (this.Model == null || string.IsNullOrEmpty(pin))
			{
				this.ShowMessage("You must enter your PIN");
				return;
			}

			if (!this.Model.PinLogin)
			{
				// first PIN for this user
				this.Model.PinHash = HashPin(this.Model, pin);
				this.Model.PinLogin = true;
				this.Model.Upsert();
			}
			else if (this.Model.PinHash != HashPin(this.Model, pin))
			{
				this.Page.PasswordBox.Text = "";
				this.ShowMessage("The PIN is not correct");
				return;
			}

			AppConfig.SetUser(this.Model);
			LoginPR.GotoPortal();
		}

		/// <summary>
		/// Back to the password sign-in, which turns PIN sign-in off as a server sign-in does.
		/// </summary>
		public void UserTapped(object parameter)
		{
			if (this.Model != null)
			{
				this.Model.PinLogin = false;
				this.Model.Upsert();
			}
			AppConfig.Navigation.Navigate(Abstraction.AppView.Login, new object[] { new LoginPR() });
		}

		/// <summary>
		/// The PIN's hash, salted with the user's id and device.
		/// </summary>
		public static string HashPin(AppUser user, string pin)
		{
			using (var sha = SHA256.Create())
				return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes($"{user.Id}:{user.DeviceIdSecure}:{pin}")));
		}

		private void ShowMessage(string message)
		{
			Dialogs.ShowAlert(message, AppConfig.AppName, "OK");
		}
	}
}
