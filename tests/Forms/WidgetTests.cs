using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Synotec.Mobile;
using Synotec.Mobile.Abstraction;
using Synotec.Mobile.Main;
using Synotec.Mobile.Presenters.FormWidgets;
using Tests.Data;
using Xunit;

namespace Tests.Forms
{
    /// <summary>
    /// The form widgets' paths that run clear of their views (V elements need WPF): the shared
    /// recorder an audio or video question records through.
    /// </summary>
    [Collection("Store")]
    public class WidgetTests : StoreTest
    {
        /// <summary>
        /// The system's views (file pickers) as the program registers them; what each is asked
        /// to show is recorded.
        /// </summary>
        class RecordingNavigation : NavigationBase
        {
            public readonly List<Tuple<AppView, object[]>> Shown = new List<Tuple<AppView, object[]>>();

            protected override void NavInternal(ViewMapping mapping, object[] parameters, Action<bool> result) { }

            protected override void NavExternal(AppView toView, object[] parameters, Action<bool> result)
            {
                Shown.Add(Tuple.Create(toView, parameters));
            }

            public override string OpenNewEmail(string toAddress) => null;
            public override string OpenNewSMS(string toNumber) => null;
            public override string OpenWeb(string webAddress) => null;
            public override string OpenDialer(string phoneNumber) => null;
            public override void LaunchAppForReturn(string url) { }
        }

        readonly RecordingNavigation nav = new RecordingNavigation();

        public WidgetTests()
        {
            foreach (var view in new[] { AppView.ExtAudioCapture, AppView.ExtVideoCapture })
                nav.RegisterView(view, null);
            AppConfig.Navigation = nav;
        }

        public override void Dispose()
        {
            AppConfig.Navigation = null;
            base.Dispose();
        }

        [Fact]
        public void Recording_OfAVideoQuestion_PicksAVideo_AVoiceNoteAudio()
        {
            var recorder = BackgroundRecorder.Instance();
            // The pending files the audio widget records to, for a video and for a voice note.
            foreach (var pending in new[] { Tuple.Create("clip.pending.mp4", AppView.ExtVideoCapture), Tuple.Create("note.pending.wav", AppView.ExtAudioCapture) })
            {
                recorder.PendingFile = Path.Combine(Folder, pending.Item1);
                Assert.True(recorder.TryStartRecording(null, null));
                bool? written = null;
                recorder.StopRecording(w => written = w);

                var shown = nav.Shown.Last();
                Assert.Equal(pending.Item2, shown.Item1);
                // The file picked on that screen is written to the pending file.
                var picked = Path.Combine(Folder, "picked" + Path.GetExtension(pending.Item1));
                File.WriteAllBytes(picked, new byte[] { 1, 2, 3 });
                ((IBinaryWidgetPR)shown.Item2[0]).SetBinaryData(picked);
                Assert.True(written);
                Assert.True(recorder.IsStopped);
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(recorder.PendingFile));
            }
        }
    }
}
