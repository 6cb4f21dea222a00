using Synotec.Context;

namespace Synotec.Mobile
{
	public static class ThisApp
	{
		public static AppInfo Info { get; } = new AppInfo { CodeName = AppConfig.AppCode };

		/// <summary>
		/// Held while the settings file is read or written.
		/// </summary>
		public static readonly object SettingsSaveLock = new object();
	}
}
