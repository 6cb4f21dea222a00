namespace Synotec.Common
{
    /// <summary>
    /// Names of the application's state values (AppConfig.PushState*).
    /// </summary>
    public static class CxStrings
    {
        /// <summary>A file was picked or captured for a question (an AbstractSourceData).</summary>
        public const string EF_FILE_SELECTED = "EF_FILE_SELECTED";
        /// <summary>The form's files are still being fetched from the service.</summary>
        public const string FORM_PENDING_BACKGROUND_DOWNLOADS = "FORM_PENDING_BACKGROUND_DOWNLOADS";
        /// <summary>A file larger than the limit ({0}: megabytes).</summary>
        public const string EF_FILE_TOO_BIG = "The file is larger than the maximum of {0} MB.";
        /// <summary>A file within the limit.</summary>
        public const string FILE_OK = "OK";
    }
}
