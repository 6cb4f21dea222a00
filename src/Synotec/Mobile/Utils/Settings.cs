namespace Synotec.Mobile.Utils
{
	public static class Settings
	{
		/// <summary>
		/// Version of the local storage layout; names the database pool mutex.
		/// </summary>
		public const int CurrentVersion = 1;
	}
}
