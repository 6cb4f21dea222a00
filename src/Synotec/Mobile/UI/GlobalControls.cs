namespace Synotec.Mobile.UI
{
    /// <summary>
    /// Global controls: the loading indicator and toast of the page constructed last, which the
    /// shell shows.
    /// </summary>
    public static class GlobalControls
    {
        public static VLoadingIndicator LoadingIndicator { get; set; }

        public static VToast Toast { get; set; }
    }
}
