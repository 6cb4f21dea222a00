using System;
using TorriTia.Core.Model.Instance;

namespace Synotec.Mobile.Main
{
    /// <summary>
    /// The form widgets' shared state changes: a widget's state value changing (SetValue) is
    /// announced under a key made by KeyGen, and heard through Changed (e.g. by an UpdatePolicy
    /// waiting for it).
    /// </summary>
    public class FormData
    {
        public static FormData SharedFormData { get; } = new FormData();

        public event Action<string> Changed;

        /// <summary>
        /// The key of an event (e.g. "Changed") of the state value key of the question at
        /// reference.
        /// </summary>
        public string KeyGen(TreeReference reference, string key, string evt)
        {
            return (reference?.ToString() ?? "") + "|" + key + "|" + evt;
        }

        public void Notify(TreeReference reference, string key, string evt)
        {
            Changed?.Invoke(KeyGen(reference, key, evt));
        }
    }

    /// <summary>
    /// The recorder of voice notes, shared by the form's audio widgets. A desktop has no
    /// microphone of its own: a recording is the recorded file the user picks on the recording
    /// screen when it stops, written to PendingFile (the widget's pending file, from SetFile).
    /// </summary>
    public class BackgroundRecorder
    {
        private static readonly BackgroundRecorder _instance = new BackgroundRecorder();

        public static BackgroundRecorder Instance() => _instance;

        public bool IsStopped { get; private set; } = true;

        /// <summary>
        /// Where the next recording is written.
        /// </summary>
        public string PendingFile { get; set; }

        /// <summary>
        /// Recording started (true) or stopped (false).
        /// </summary>
        public event Action<bool> RecordingStateChanged;

        /// <summary>
        /// Starts recording (a new one, or over the file named); false when it is already
        /// recording or has nowhere to write.
        /// </summary>
        public bool TryStartRecording(string backgroundFile, string file)
        {
            if (!IsStopped || string.IsNullOrEmpty(PendingFile))
                return false;
            IsStopped = false;
            RecordingStateChanged?.Invoke(true);
            return true;
        }

        /// <summary>
        /// Stops recording; done hears whether a recording was written to PendingFile.
        /// </summary>
        public void StopRecording(Action<bool> done)
        {
            if (IsStopped)
            {
                done?.Invoke(false);
                return;
            }
            var target = new RecordingTarget(PendingFile, written =>
            {
                IsStopped = true;
                RecordingStateChanged?.Invoke(false);
                done?.Invoke(written);
            });
            // A video question's pending file (.mp4) takes a recorded video; a voice note's, audio.
            AppConfig.Navigation.Navigate(PendingFile.EndsWith(".mp4") ? Synotec.Mobile.Abstraction.AppView.ExtVideoCapture : Synotec.Mobile.Abstraction.AppView.ExtAudioCapture, new object[] { target });
        }

        /// <summary>
        /// Takes the recording screen's file and writes it to the pending file.
        /// </summary>
        class RecordingTarget : Synotec.Mobile.Presenters.FormWidgets.IBinaryWidgetPR
        {
            readonly string _path;
            readonly Action<bool> _done;

            public RecordingTarget(string path, Action<bool> done)
            {
                _path = path;
                _done = done;
            }

            public Synotec.Mobile.Presenters.FormPR Parent => null;
            public bool IsWaitingForData { get; set; } = true;
            public string BinaryData => null;
            public string BinaryPath => _path;
            public string BackgroundBinaryPath => null;
            public byte[] _OriginalData => null;
            public string GetTitle() => Synotec.Mobile.Local.Localisations.UpdateText(null, "#Form_AudioWidget_Capture");
            public void UpdateImg(string path, string ext) => SetBinaryData(path);

            public void SetBinaryData(string result)
            {
                IsWaitingForData = false;
                var written = !string.IsNullOrEmpty(result) && System.IO.File.Exists(result);
                if (written)
                {
                    System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(_path));
                    System.IO.File.Copy(result, _path, true);
                }
                _done(written);
            }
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
