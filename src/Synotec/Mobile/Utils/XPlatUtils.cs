using System.IO;
using Synotec.Mobile.Models;

namespace Synotec.Context.ReStore
{
	public static class XPlatUtils
	{
		/// <summary>
		/// URL of the login service; while empty no default logins are seeded.
		/// </summary>
		public static string AuthProvider { get; set; } = "";

		/// <summary>
		/// True while only the users database may be used (before login).
		/// </summary>
		public static bool InUserMode { get; set; }

		public static PersistentValues PersistentValues { get; } = new PersistentValues();

		/// <summary>
		/// The current provider's data folder under AppInfo.DataFolder.
		/// </summary>
		public static string ReStoreDirectory => Path.Combine(AppInfo.DataFolder, "Providers",
			PersistentValues.CurrentProvider == null ? "0" : PersistentValues.CurrentProvider.Id.ToString());
	}

	public class PersistentValues
	{
		public Provider CurrentProvider { get; set; }
	}
}
