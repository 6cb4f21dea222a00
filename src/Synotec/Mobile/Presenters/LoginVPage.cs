using Synotec.Mobile.UI;
namespace Synotec.Mobile.Presenters
{
	public class LoginVPage : VPage
	{
		#region Public Properties
		public VImage LoginLogo { get; set; }
		public VTextBox EmailBox { get; set; }
		/// <summary>
		/// Marked with IgnoreEvents, unlike the other controls; the presenter reads its Text
		/// directly when it builds login requests.
		/// </summary>
		[IgnoreEvents]
		public VPasswordBox PasswordBox { get; set; }
		public VButton LoginBtn { get; set; }
		public VButton UserBtn { get; set; }
		public VButton DemoBtn { get; set; }
		public VButton ForgotPasswordBtn { get; set; }
		public VPicker Translations { get; set; }
		public VPicker Contexts { get; set; }
		#endregion

		/// <summary>
		/// Every control exists from the start, so the presenter can set it up before the page
		/// is attached.
		/// </summary>
		public LoginVPage()
		{
			LoginLogo = new VImage();
			EmailBox = new VTextBox();
			PasswordBox = new VPasswordBox();
			LoginBtn = new VButton();
			UserBtn = new VButton();
			DemoBtn = new VButton();
			ForgotPasswordBtn = new VButton();
			Translations = new VPicker();
			Contexts = new VPicker();
		}
	}
}
