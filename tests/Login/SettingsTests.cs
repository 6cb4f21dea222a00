using Synotec.Mobile;
using Xunit;

namespace Tests.LoginScreens
{
    /// <summary>
    /// What the settings screen's buttons work on, on paths clear of its page.
    /// </summary>
    public class SettingsTests
    {
        [Fact]
        public void Recorder_KeepsNothing_UntilTheRecordingButtonStartsIt()
        {
            var recorder = new AppRecorder();
            recorder.Record("Tapped", 1, null);
            Assert.Empty(recorder.Entries);

            // The button's first tap takes the start branch (SettingsPR.AppRecordingTapped).
            Assert.False(recorder.Recording);
            recorder.Recording = true;
            recorder.Record("Tapped", 1, null);
            Assert.Single(recorder.Entries);
        }
    }
}
