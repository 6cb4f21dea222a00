using System.IO;
using Synotec.Context.ReStore;

namespace Synotec.Mobile.Utils
{
	public static partial class DbHelper
	{
		/// <summary>
		/// The version written to the "__installation" record of each app database.
		/// </summary>
		public static int CurrentVersionId => Settings.CurrentVersion;

		/// <summary>
		/// Opens the app database of the current provider; nothing to open while in user mode or
		/// before a provider is chosen.
		/// </summary>
		private static void InitGlobalDb()
		{
			if (XPlatUtils.InUserMode || XPlatUtils.PersistentValues.CurrentProvider == null)
				return;
			GetConnection();
		}
	}
}
