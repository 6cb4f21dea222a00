/*
 * Holds mobile app settings as plain settable properties: colours, navigation style, custom icons,
 * behaviour flags, date and time formats, launch rules, a text encoding name and a measurement
 * type.
 */
using System.Collections.Generic;
using ServiceStack;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Common.Utils;

namespace Synotec.Common.ServiceModel.Mobile
{
    public class AppConfigData
    {
        public string TitleColor1 { get; set; }
        public string TitleColor2 { get; set; }
        public string TitleColor3 { get; set; }
        public string TitleTextColor { get; set; }
        public string BackgroundColor1 { get; set; }
        public string BackgroundColor2 { get; set; }
        public ScreenDesignFontStyle NavStyle { get; set; }
        public string IconColor { get; set; }
        public List<EntityTag> CustomIcons { get; set; }

        public bool SaveUser { get; set; }
        public bool DisablePassChange { get; set; }
        public bool DisableRememberAnswers { get; set; }
        public bool WaitForAppSync { get; set; }
        public bool LogUserLocation { get; set; }
        public bool ShowDraftBadges { get; set; }
        public bool HideTaskStatus { get; set; }

        public string DateFormat { get; set; }
        public string TimeFormat { get; set; }
        public bool UseProviderFormats { get; set; }

        /// <summary>
        /// Joins DateFormat and TimeFormat with one space, so "dd/MM/yyyy" and "HH:mm" give
        /// "dd/MM/yyyy HH:mm". A null part counts as empty in C# concatenation, so a null
        /// TimeFormat leaves a trailing space.
        /// </summary>
        public string GetDateTimeFormat()
        {
            return DateFormat+" "+TimeFormat;
        }

        public LaunchOptionsData LaunchData { get; set; }

        public string ServerTextFileEncoding { get; set; }

        public MeasurementType MeasurementType { get; set; }
    }

    /// <summary>
    /// Wraps the launch rule list held by AppConfigData.LaunchData. Nothing here creates the list,
    /// so it stays null unless it is set.
    /// </summary>
    public class LaunchOptionsData
    {
        public List<LaunchRuleData> LaunchRules { get; set; }
    }

}
