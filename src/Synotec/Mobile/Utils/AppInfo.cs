using System;
using System.IO;

namespace Synotec.Context
{
	public class AppInfo
	{
		/// <summary>
		/// Root of everything the program keeps on this machine.
		/// </summary>
		public static string DataFolder { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Synotec.Mobile.AppConfig.AppName);

		public string CodeName { get; set; }
	}
}
