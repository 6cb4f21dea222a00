/*
 * Keeps a plain-text crash log in one file. SetLogPath must run first to set the path. Init
 * appends a header with provider, user and assembly version, which creates the file. Write appends
 * timestamped exceptions only while that file exists, and Clear deletes it.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows;
using Synotec.Common;
using Synotec.Context;
using Synotec.Context.ReStore;
using Synotec.Locale;
using Synotec.Mobile.Models;
using Synotec.Mobile.UI;

namespace Synotec.Mobile.Utils
{
	public static class CrashLog
	{
		private static string _logFilePath;
		private static string _logFileName = "crashlog.txt";

		public static void SetLogPath(string logToDir)
		{
			_logFilePath = Path.Combine(logToDir, _logFileName);
		}

		public static void Init(AppUser lastUser, Provider provider)
		{
			if (!Directory.Exists(XPlatUtils.ReStoreDirectory))
				Directory.CreateDirectory(XPlatUtils.ReStoreDirectory);
			File.AppendAllText(_logFilePath, $"Provider = {provider.Name} ({provider.Id}), User = {lastUser.EmailAddress} ({lastUser.FirstName}), Version = {typeof(CrashLog).Assembly.GetName().Version}{Environment.NewLine}---------------{Environment.NewLine}");
		}

		public static string Read()
		{
			if (!File.Exists(_logFilePath))
				return null;
			return File.ReadAllText(_logFilePath);
		}

		public static void Clear()
		{
			if (File.Exists(_logFilePath))
				File.Delete(_logFilePath);
		}

		public static void Write(Exception exc)
		{
			// A missing file means logging is off, so exceptions raised before Init or after Clear
			// are dropped instead of starting a log with no header.
			if (!File.Exists(_logFilePath))
				return;
			File.AppendAllText(_logFilePath, $"{DateTime.Now}{Environment.NewLine}{exc}{Environment.NewLine}---------------{Environment.NewLine}");
		}
	}
}
