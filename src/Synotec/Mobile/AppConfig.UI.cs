using Synotec.Mobile.Abstraction;
using Synotec.Mobile.Utils;
using TinyIoC;
using TinyMessenger;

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
        /// Set once by App at start (AppnMain → App.OnStartup), then shared by every screen.
        /// </summary>
        public static TinyIoCContainer IoC { get; set; }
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
    }
}
