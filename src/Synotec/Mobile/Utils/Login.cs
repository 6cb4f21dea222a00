using Synotec.Mobile.Models;
using LiteDB;

namespace Synotec.Mobile.Utils
{
	/// <summary>
	/// A login screen set-up for one provider, kept in the users database.
	/// </summary>
	public class Login
	{
		[BsonId]
		public int Id { get; set; }
		public int ProviderId { get; set; }
		public Provider Provider { get; set; }
		public string ServiceURL { get; set; }
		public bool AllowRememberMe { get; set; }
		public string HelpLink { get; set; }
		public string PasswordHint { get; set; }
		public string PasswordWatermark { get; set; }
		public string UserIdWatermark { get; set; }
	}
}
