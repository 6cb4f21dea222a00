using System;
using System.Collections.Generic;
using System.IO;
using Synotec.Mobile.Abstraction;
using Synotec.Mobile.Utils;
using TinyIoC;
using TinyMessenger;
using TorriTia.Core.Model.Instance;

namespace Synotec.Mobile
{
    /// <summary>
    /// The services AppConfig holds for the user interface (navigation, styles, device, location,
    /// logging, recording, the IoC container and message hub); they come in with the user interface.
    /// </summary>
    public static partial class AppConfig
    {
        private static AppRecorder _recorder;

        /// <summary>
        /// No container: the program registers and resolves nothing through one.
        /// </summary>
        public static TinyIoCContainer IoC { get; } = null;
        /// <summary>
        /// Set once by App at start (AppnMain → App.OnStartup), then shared by every screen.
        /// </summary>
        public static ITinyMessengerHub MessengerHub { get; set; }
        public static LoggerBase Logger { get; set; }
        /// <summary>
        /// Public setter: any caller may replace the shared recorder.
        /// </summary>
        public static AppRecorder Recorder { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return _recorder; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { _recorder = value; } }
        public static DeviceBase DeviceInfo { get; set; }
        public static GeoBase Geo { get; set; }
        public static UploadServiceBase UploadService { get; set; }
        public static DownloadServiceBase DownloadService { get; set; }
        public static NavigationBase Navigation { get; set; }
        public static StylesBase Styles { get; set; }
        /// <summary>
        /// The UI context (ContextWin on the desktop) presenters fall back to.
        /// </summary>
        public static IContext Context { get; set; }

        private static readonly Dictionary<string, Func<string, bool>> _downloaders = new Dictionary<string, Func<string, bool>>();

        /// <summary>
        /// The application's shared state as the form widgets use it: a state value pushed under a
        /// name (heard through StateChanged), with its name and value.
        /// </summary>
        public static event Action<string, object> StateChanged;

        public static void PushStateInt(string key, object value)
        {
            StateChanged?.Invoke(key, value);
        }

        public static void PushStateBool(string key, bool value) => PushStateInt(key, value);

        /// <summary>
        /// Plays the recording on the player screen; done runs once it is handed over. False when
        /// there is no such file.
        /// </summary>
        public static bool PlayVoiceRecording(string file, Action done)
        {
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                return false;
            Navigation.Navigate(AppView.ExtAudioPlay, new object[] { file });
            done?.Invoke();
            return true;
        }

        /// <summary>
        /// Playback runs on the player screen, which stops it itself: nothing plays here, so this
        /// just reports the stop.
        /// </summary>
        public static bool StopVoiceRecording(bool discard, Action<object> done)
        {
            done?.Invoke(discard);
            return true;
        }

        /// <summary>
        /// The widget of the question at reference fetches its file (from url, or its own answer
        /// when url is null).
        /// </summary>
        public static void RegisterDownloader(TreeReference reference, Func<string, bool> download)
        {
            lock (_downloaders)
                _downloaders[reference.ToString()] = download;
        }

        public static void UnregisterDownloader(TreeReference reference)
        {
            lock (_downloaders)
                _downloaders.Remove(reference.ToString());
        }

        /// <summary>
        /// Fetches the file of the question at reference; done runs once it is queued, and the
        /// error is logged when nothing can fetch it.
        /// </summary>
        public static void DownloadBinary(TreeReference reference, Action done, Exception error, string dlurl = null)
        {
            Func<string, bool> download;
            lock (_downloaders)
                _downloaders.TryGetValue(reference?.ToString() ?? "", out download);
            if (download != null && download(dlurl))
                done?.Invoke();
            else
                Logger?.Error(error);
        }
    }
}
