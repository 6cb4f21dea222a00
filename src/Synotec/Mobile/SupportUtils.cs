/*
 * Keeps a shared list of three directory names and a public entry point, UploadAppState, that
 * takes a dump request string.
 */
using System;
using System.Collections.Generic;

namespace Synotec.Mobile
{

	public static class SupportUtils
	{
		/// <summary>
		/// A public, non-readonly static list: every caller shares one instance and sees any change
		/// made through it.
		/// </summary>
		public static List<string> CloneSkipDirs = new List<string>(new string[] {"Android", "android-special-files", "iOS"});



		public static void UploadAppState(string dumpRequest)
		{
		}

		private static void CopyData(string sSource, string sDestination)
		{
		}

		private static void CopyDirectory(string sSource, string sDestination)
		{
		}

		private static void WalkDirectory(string sDir, Action<int, string> onFile, Action<int, string> onDirectory, int level = 0)
		{
		}

		private static void UploadFile(string sTarget, string sFile)
		{
		}

		private static void DeleteDirectory(string sDir)
		{
		}
	}

}
