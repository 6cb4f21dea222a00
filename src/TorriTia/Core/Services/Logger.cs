using System;

namespace TorriTia.Core.Services
{
	/// <summary>
	/// Reports engine faults to the program's log.
	/// </summary>
	public static class Logger
	{
		private static readonly NLog.Logger log = NLog.LogManager.GetLogger("TorriTia");

		/// <summary>
		/// Logs a fault the engine cannot go on from, then throws it on.
		/// </summary>
		public static void Die(string thread, Exception e)
		{
			log.Fatal(e, "Fatal error in {0}", thread);
			throw new InvalidOperationException("Fatal error in " + thread, e);
		}
	}
}
