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
        /// The container, hub, logger and services below are get-only, so callers cannot swap them
        /// at runtime.
        /// </summary>
        public static TinyIoCContainer IoC { get; } = null;
        public static ITinyMessengerHub MessengerHub { get; } = null;
        public static LoggerBase Logger { get; } = null;
        /// <summary>
        /// Public setter: any caller may replace the shared recorder.
        /// </summary>
        public static AppRecorder Recorder { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { return default(AppRecorder); } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { } }
        public static DeviceBase DeviceInfo { get; } = null;
        public static GeoBase Geo { get; } = null;
        public static UploadServiceBase UploadService { get; } = null;
        public static DownloadServiceBase DownloadService { get; } = null;
        public static NavigationBase Navigation { get; } = null;
        public static StylesBase Styles { get; } = null;
    }
}
