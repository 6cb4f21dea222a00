using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Synotec.Mobile.UI
{
    /// <summary>
    /// Helpers of the form screen's widgets: a delayed UI action, and opening a file outside
    /// the program.
    /// </summary>
    public static class VForm
    {
        /// <summary>
        /// Runs the action on the UI thread after the delay (milliseconds).
        /// </summary>
        public static void InvokeAfterDelay(int milliseconds, Action action)
        {
            Task.Delay(milliseconds).ContinueWith(t =>
            {
                var context = AppConfig.Context;
                if (context != null)
                    context.QueueOnUiThread(action);
                else
                    action();
            });
        }

        /// <summary>
        /// Opens the file in the named program; if that program can't start, in the system's
        /// handler for the file. Returns false when neither opens it.
        /// </summary>
        public static bool SafeStartProcess(string program, string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            try
            {
                Process.Start(new ProcessStartInfo(program, "\"" + path + "\"") { UseShellExecute = true });
                return true;
            }
            catch (Exception)
            {
            }
            try
            {
                Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
                return true;
            }
            catch (Exception e)
            {
                AppConfig.Logger?.Error(e);
                return false;
            }
        }
    }

    /// <summary>
    /// Values of a widget's form data: NONE is "no value".
    /// </summary>
    public static class VFormData
    {
        public const string NONE = null;
    }
}
