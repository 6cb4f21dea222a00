using System.Collections.Generic;
using Synotec.Common;
using Synotec.Mobile.UI;

namespace Synotec.Mobile.Local
{
    /// <summary>
    /// Texts of the form widgets. A text written "#Key" (or a bare key) is looked up in the
    /// current translation, and falls back to its English text; any other text is shown as it is.
    /// </summary>
    public static class Localisations
    {
        static readonly Dictionary<string, string> English = new Dictionary<string, string>
        {
            { "Barcode_Capture_Base_Text", "Scan a barcode" },
            { "Form_AudioWidget_Capture", "Record" },
            { "Form_AudioWidget_Play", "Play" },
            { "Choose_Text", "Choose" },
            { "Camera_Text", "Camera" },
            { "View_Text", "View" },
            { "Upload_Text", "Upload" },
            { "Stop_Text", "Stop" },
            { "StopRecordingVoice", "Stop recording?" },
            { "Form_Err_PlaybackFailed", "There is no recording to play." },
        };

        public static string UpdateText(VElement element, string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            var key = text.TrimStart('#');
            string value = null;
            var strings = AppStrings.Current;
            try
            {
                strings?.GetAllStrings()?.TryGetValue(key, out value);
            }
            catch (KeyNotFoundException)
            {
                // No translation chosen yet: the English text.
            }
            if (!string.IsNullOrEmpty(value))
                return value;
            if (English.TryGetValue(key, out value))
                return value;
            return text.StartsWith("#") ? key.Replace('_', ' ') : text;
        }
    }
}
