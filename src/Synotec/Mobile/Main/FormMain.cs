namespace Synotec.Mobile.Main
{
    /// <summary>
    /// Messages the form widgets show (keys of the translation, as Localisations reads them).
    /// </summary>
    public static class FormMain
    {
        public const string ERR_PLAYBACK_FAILED_1CB = "#Form_Err_PlaybackFailed";
    }
}
