using System;
using System.Collections.Generic;
using System.IO;
using Synotec.Mobile.Abstraction;
using TorriTia.Core.Model.Instance;

namespace Synotec.Mobile.Main
{
    /// <summary>
    /// The application's shared state as the form widgets use it: state values pushed under a
    /// name (heard through StateChanged), playback of a recording, and fetching a question's file
    /// through the downloader its widget registered.
    /// </summary>
    public class MyVApplication
    {
        private static readonly MyVApplication _instance = new MyVApplication();
        private static readonly Dictionary<string, Func<string, bool>> _downloaders = new Dictionary<string, Func<string, bool>>();
        private readonly Dictionary<string, object> _state = new Dictionary<string, object>();

        public static MyVApplication Instance() => _instance;

        /// <summary>
        /// A state value changed: its name and value.
        /// </summary>
        public event Action<string, object> StateChanged;

        public object GetState(string key) => _state.TryGetValue(key, out var value) ? value : null;

        public void PushStateInt(string key, object value)
        {
            _state[key] = value;
            StateChanged?.Invoke(key, value);
        }

        public void PushStateBool(string key, bool value) => PushStateInt(key, value);

        /// <summary>
        /// Plays the recording on the player screen; done runs once it is handed over. False when
        /// there is no such file.
        /// </summary>
        public bool PlayVoiceRecording(string file, Action done)
        {
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                return false;
            AppConfig.Navigation.Navigate(AppView.ExtAudioPlay, new object[] { file });
            done?.Invoke();
            return true;
        }

        /// <summary>
        /// Playback runs on the player screen, which stops it itself: nothing plays here, so this
        /// just reports the stop.
        /// </summary>
        public bool StopVoiceRecording(bool discard, Action<object> done)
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
                AppConfig.Logger?.Error(error);
        }
    }

    /// <summary>
    /// A widget's state values (validity, recording) and the kinds of change that refresh it.
    /// </summary>
    public static class StateChange
    {
        public const string VALID = "VALID";
        public const string INVALID = "INVALID";

        /// <summary>
        /// The change shows or hides the widget (or refreshes it whole).
        /// </summary>
        public static bool IsVisible(TorriTia.Core.Model.FormElementStateChange change)
        {
            return change == TorriTia.Core.Model.FormElementStateChange.Visibility || change == TorriTia.Core.Model.FormElementStateChange.All;
        }
    }
}
