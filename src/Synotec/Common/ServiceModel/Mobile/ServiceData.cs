using Synotec.Common.ServiceModel.Screens;
using System;

namespace Synotec.Common.ServiceModel.Mobile
{
    /// <summary>
    /// Has no DataContract attribute, unlike the types below, so a DataContractSerializer includes
    /// every public read/write property of this class.
    /// </summary>
    public class LaunchRuleData
    {
        public string IncomingValue { get; set; }
        public string Formula { get; set; }
        public string InteractTarget { get; set; }
        public string InteractValue { get; set; }
    }

    /// <summary>
    /// Each DataMember uses its property name as its wire name, so renaming a property breaks data
    /// exchanged with the other side unless the attribute sets Name.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class ScreenData
    {
        [System.Runtime.Serialization.DataMember]
        public Guid Id { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int ProviderId { get; set; }
        /// <summary>
        /// GUID used to identify a screen
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public Guid ScreenKey { get; set; }
        /// <summary>
        /// Default, PlainText, Markup, Chart, etc.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public ScreenType ScreenType { get; set; }
        /// <summary>
        /// Title of Screen
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string Name { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int VersionNo { get; set; }
        /// <summary>
        /// Value used to reference an ID in a 3rd party application
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string ExternalId { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string Description { get; set; }
        [System.Runtime.Serialization.DataMember]
        public DateTime LastUpdated { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string Icon { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int DisplayOrder { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool IsHidden { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string DataSourceJsv { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string MediaFileJsv { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string AppTemplateName { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string BaseConfigJsv { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string ConfigJsv { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string LayoutJsv { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string ElementsJsv { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string ETag { get; set; }
    }


    /// <summary>
    /// The initializers apply only when an instance is built in code. DataContractSerializer skips
    /// constructors, so a member missing from incoming data comes back as false, 0 or null rather
    /// than these defaults. SubmitWithin is a double, so fractions of an hour work: 1.5 allows 90
    /// minutes.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class FormConfig
    {
        /// <summary>
        /// The form's design and the elements it is rendered from.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public FormDesign Design { get; set; }
        [System.Runtime.Serialization.DataMember]
        public System.Collections.Generic.List<FormElement> Elements { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string LanguagePref { get; set; } = "EN";
        [System.Runtime.Serialization.DataMember]
        public bool LogUserLocation { get; set; } = true;
        [System.Runtime.Serialization.DataMember]
        public bool NoUpload { get; set; } = true;
        [System.Runtime.Serialization.DataMember]
        public string HistoryDataName { get; set; }
        /// <summary>
        /// Determines if user can view/edit previous entries.
        /// Value is in hours and specifies how many hours after
        /// an entry was created in which the user can still edit
        /// the entry.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public double SubmitWithin { get; set; } = 24;
        /// <summary>
        /// Used with CanKeepHistory.  If History is kept locally
        /// on device, number of days to keep entries locally.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public int HistoryDays { get; set; } = 0;
        [System.Runtime.Serialization.DataMember]
        public bool HideSplash { get; set; } = true;
        [System.Runtime.Serialization.DataMember]
        public bool HideFromUsers { get; set; } = true;
        [System.Runtime.Serialization.DataMember]
        public bool IgnoreInProgressEntries { get; set; } = true;
        [System.Runtime.Serialization.DataMember]
        public bool CanEditEntries { get; set; } = true;
        /// <summary>
        /// Get-only and always true. IgnoreDataMember keeps it out of the contract, so it is never
        /// sent and incoming data cannot change it.
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember]
        public bool CanKeepHistory { get; } = true;

    }
}
