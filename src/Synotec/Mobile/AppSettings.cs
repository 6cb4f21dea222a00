using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Synotec.Common;
using Synotec.Mobile.Workers;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Context;
using Synotec.Mobile.Models;
using Newtonsoft.Json;
using Serilog;

namespace Synotec.Mobile
{
	public class AppSettings
	{
		public string CurrentTranslation
		{
			get => _currentTranslation;
			set => _currentTranslation = value;
		}

		public bool DemoEnabled
		{
			get => _demoEnabled;
			set => _demoEnabled = value;
		}

		public bool ForgotPasswordEnabled
		{
			get => _forgotPasswordEnabled;
			set => _forgotPasswordEnabled = value;
		}

		public string TranslationETag
		{
			get => _translationETag;
			set => _translationETag = value;
		}
		
		public string ApiServiceUrl
		{
			get => _apiServiceUrl;
			set => _apiServiceUrl = value;
		}

		/// <summary>
		/// Null when absent from the file or on a fresh instance; FormAnswer reads TileUrl from it
		/// without a check.
		/// </summary>
		public MappingSettings MapSettings
		{
			get { return _mapSettings; }
			set { _mapSettings = value; }
		}

		/// <summary>
		/// Minutes between asks for notifications.
		/// </summary>
		public int NotifyPollFrequency
		{
			get => _notifyPollFrequency;
			set => _notifyPollFrequency = value;
		}

		/// <summary>
		/// From the service's app settings: PIN sign-in, the default realm and the settings' hash.
		/// </summary>
		public bool UsePin { get; set; }

		public string DefaultRealm { get; set; }

		public string HashCode { get; set; }

		/// <summary>
		/// The settings' hash when the stored data was last fetched whole.
		/// </summary>
		public string DataHashCode { get; set; }

		/// <summary>
		/// Base address of the geocoding service: address search and reverse geocoding send
		/// Nominatim's search and reverse requests to it.
		/// </summary>
		public string GeocodeUrl { get; set; }

		private static string FileName => ThisApp.Info.CodeName + "_settings.txt";

		public static AppSettings GetInstance()
		{
			// Save takes the same lock, so a read never sees a file that is only partly written.
			lock (ThisApp.SettingsSaveLock) {
				var filePath = Path.Combine(AppConfig.FileSystem.AppRoot, FileName);

				try {
					if (File.Exists(filePath))
						using (var reader = new StreamReader(filePath))
							return JsonConvert.DeserializeObject<AppSettings>(reader.ReadToEnd()) ?? new AppSettings();
					return new AppSettings();
				}
				catch (Exception ex) {
					Log.Error(ex, "Error Reading App Settings");
					// Read and parse errors are logged and rethrown; a corrupt file raises an
					// exception rather than falling back to defaults.
					throw;
				}
			}
		}

		public void Save()
		{
			lock (ThisApp.SettingsSaveLock) {
				var filePath = Path.Combine(AppConfig.FileSystem.AppRoot, FileName);

				// Overwrites the whole file as UTF-16; StreamReader in GetInstance detects the
				// byte order mark when reading it back.
				using (var writer = new StreamWriter(filePath, false, Encoding.Unicode))
					writer.Write(JsonConvert.SerializeObject(this));
			}
		}

		private string _currentTranslation;
		private bool _demoEnabled;
		private bool _forgotPasswordEnabled;
		private string _translationETag;
		private string _apiServiceUrl;
		private MappingSettings _mapSettings;
		private int _notifyPollFrequency = 5;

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

		public static int UploadPriority { get; set; } = Transfer.PRIORITY_REALTIME;

		public static string DataDirectory => AppInfo.DataFolder;

		public static string DatabaseFile => DatabaseManager.Connection.DatabasePath;

		public static string DatabaseBackupFile => DatabaseFile + ".bak";

		public static void ClearLoginCredentials()
		{
			AuthenticationGUID = null;
		}
	}

	public class MappingSettings
	{
		public string TileProvider
		{
			get { return _tileProvider; }
			set { _tileProvider = value; }
		}

		public string TileUrl
		{
			get { return _tileUrl; }
			set { _tileUrl = value; }
		}

		public string TileAttribution
		{
			get { return _tileAttribution; }
			set { _tileAttribution = value; }
		}

		private string _tileProvider;
		private string _tileUrl;
		private string _tileAttribution;
	}
}
