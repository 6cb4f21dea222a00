namespace Synotec.Mobile.Utils
{
	public static partial class DbHelper
	{
		/// <summary>
		/// The version written to the "__installation" record of each app database.
		/// </summary>
		public static int CurrentVersionId => Settings.CurrentVersion;

		/// <summary>
		/// Opens the app database of the current provider (GetConnection opens none while in user
		/// mode or before a provider is chosen).
		/// </summary>
		private static void InitGlobalDb()
		{
			GetConnection();
		}
	}
}
