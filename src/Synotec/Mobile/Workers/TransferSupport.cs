using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Context;
using Synotec.Mobile.Models;

namespace Synotec.Mobile.Workers
{
    /// <summary>
    /// The transfers' log: lines are kept in memory and written in bulk to transfers.log in the
    /// program's data folder.
    /// </summary>
    public static class LogProvider
    {
        private static readonly List<string> Lines = new List<string>();

        public static void WriteLine(string line)
        {
            lock (Lines)
                Lines.Add($"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {line}");
        }

        public static void FlushBulk()
        {
            lock (Lines)
            {
                if (Lines.Count == 0)
                    return;
                Directory.CreateDirectory(AppInfo.DataFolder);
                File.AppendAllLines(Path.Combine(AppInfo.DataFolder, "transfers.log"), Lines);
                Lines.Clear();
            }
        }
    }

    /// <summary>
    /// What the transfers tell the user; the program has no message path outside its WPF pages, so
    /// the messages go to the transfers' log.
    /// </summary>
    public static class MessageProvider
    {
        public static void Error(string message)
        {
            LogProvider.WriteLine("Error: " + message);
        }

        public static void ToastLeftTopSync(string message)
        {
            LogProvider.WriteLine(message);
        }
    }

    public static class ExceptionMessages
    {
        /// <summary>
        /// The exception's message followed by those of the exceptions inside it.
        /// </summary>
        public static string GetErrorMessage(Exception e)
        {
            var messages = new List<string>();
            for (var x = e; x != null; x = x.InnerException)
                messages.Add(x.Message);
            return string.Join(" -> ", messages);
        }
    }

    /// <summary>
    /// Runs an action once for each record for the life of the program, e.g. one warning per kind
    /// of failure.
    /// </summary>
    public static class AsyncBlockRecord
    {
        private static readonly HashSet<string> Done = new HashSet<string>();

        public static void AccessForever(Action<string> action, string record)
        {
            lock (Done)
                if (!Done.Add(record))
                    return;
            action(record);
        }
    }

    public static class TransferRequest
    {
        /// <summary>
        /// True while a transfer of that type for the item waits or runs.
        /// </summary>
        public static bool ContainsActiveRequest(Guid id, TransferType type)
        {
            return Transfer.Get(type).Any(t => t.TypeId == id && (t.TransferStatus == TransferStatus.Pending || t.TransferStatus == TransferStatus.InProgress));
        }
    }

    public static class TransferExtensions
    {
        /// <summary>
        /// Milliseconds to ticks.
        /// </summary>
        public static long ToTicks(this long milliseconds)
        {
            return milliseconds * TimeSpan.TicksPerMillisecond;
        }

        /// <summary>
        /// Service credentials are kept encrypted; this program holds no way to read them.
        /// </summary>
        public static string Decrypt(this string value, string key)
        {
            throw new NotSupportedException("Encrypted service credentials cannot be read here");
        }
    }
}

namespace Synotec.Mobile.Workers.Windows.UIElements
{
    /// <summary>
    /// The account of a service that takes the plain URL form of a transfer; none is set up here.
    /// </summary>
    public static class SecretParams
    {
        public static string ServiceUser { get; set; }
        public static string ServicePassword { get; set; }
    }
}
