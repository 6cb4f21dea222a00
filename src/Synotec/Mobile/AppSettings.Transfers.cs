using System.IO;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Context;
using Synotec.Mobile.Models;

namespace Synotec.Mobile
{
	/// <summary>
	/// The settings the transfers read: where the service is, who is signed in to it, and how
	/// transfers are retried.
	/// </summary>
	public partial class AppSettings
	{
		/// <summary>
		/// Base URL of the service, e.g. http://127.0.0.1:5080.
		/// </summary>
		public static string CentralServerUrl { get; set; } = "http://127.0.0.1:5080";

		/// <summary>
		/// The signed-in user's access key (ServiceAccess.MakeAccessKey); every request carries it.
		/// </summary>
		public static string AuthenticationGUID { get; set; }

		public static bool IsAuthenticated => !string.IsNullOrEmpty(AuthenticationGUID);

		/// <summary>
		/// The key names a provider and a user of it.
		/// </summary>
		public static bool IsAuthorized => ServiceAccess.ExtractAccessKey(AuthenticationGUID) is AccessKey k && k.ProviderId > 0 && k.UserId > 0;

		public static bool IsSyncUsingTerminal { get; set; }

		/// <summary>
		/// Address of a terminal that syncs for the device over the local network, if any.
		/// </summary>
		public static string MobileIP { get; set; }

		public static string ServerSubdir { get; set; }

		public static int MaxTransferRetryCount { get; set; } = 5;

		/// <summary>
		/// Minutes between asks for notifications.
		/// </summary>
		public static int NotifyPollFrequency { get; set; } = 5;

		public static int UploadPriority { get; set; } = Transfer.PRIORITY_BG_HIGH;

		public static string DataDirectory => AppInfo.DataFolder;

		public static string DatabaseFile => DatabaseManager.Connection.DatabasePath;

		public static string DatabaseBackupFile => DatabaseFile + ".bak";

		public static void ClearLoginCredentials()
		{
			AuthenticationGUID = null;
		}
	}
}
