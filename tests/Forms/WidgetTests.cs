using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Synotec.Mobile;
using Synotec.Mobile.Abstraction;
using Synotec.Mobile.Main;
using Synotec.Mobile.Presenters.FormWidgets;
using Tests.UI;
using Xunit;

namespace Tests.Forms
{
    /// <summary>
    /// The form widgets' paths that run clear of their views (V elements need WPF): the shared
    /// recorder an audio or video question records through.
    /// </summary>
    [Collection("Store")]
    public class WidgetTests : NavigationTest
    {
        public override void Dispose()
        {
            BackgroundRecorder.Instance().PendingFile = null;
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
