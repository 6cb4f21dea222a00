namespace Synotec.Mobile.UI
{
    /// <summary>
    /// Constants of the screens.
    /// </summary>
    public static class AppConstants
    {
        /// <summary>
        /// Taps on one element closer together than this count once.
        /// </summary>
        public const int TAPPED_THROTTLE_TIMEOUT_MS = 500;

        /// <summary>
        /// The task screens' colours, activity icons and list sizes.
        /// </summary>
        public const string RedColour = "#C0392B";
        public const string GreyOrangeColour = "#D35400";
        public const string GreenColour = "#27AE60";
        public const string ActivityIncomplete = "ic_activity_incomplete";
        public const string ActivityComplete = "ic_activity_complete";
        public const int TaskListImageWidth = 36;
        public const int TaskListImagePadding = 5;
        public const int TaskListFontsize = 14;
        public const int TaskListArrowWidth = 24;
    }
}
