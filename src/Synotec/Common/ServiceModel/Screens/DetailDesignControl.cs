/*
 * Describes one detail control in a screen design as a data contract, adding its own members to
 * those inherited from ScreenDesignControlBase. Each property is read and written under the name
 * in its DataMember attribute, so a C# rename leaves the stored form alone but changing a Name
 * breaks matching with existing data.
 */
namespace Synotec.Common.ServiceModel.Screens
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class DetailDesignControl : ScreenDesignControlBase
    {
        [DataMember(Name = "type")]
        public DetailDesignControlType Type { get; set; }

        [DataMember(Name = "dataSource")]
        public string DataSource { get; set; }

        [DataMember(Name = "label")]
        public ScreenDesignTranslationText Label { get; set; }

        [DataMember(Name = "labelStyle")]
        public ScreenDesignFontStyle LabelStyle { get; set; }

        [DataMember(Name = "displayIcon")]
        public string DisplayIcon { get; set; }



        [DataMember(Name = "bgColor")]
        public string BgColor { get; set; }

        [DataMember(Name = "format")]
        public string Format { get; set; }

        [DataMember(Name = "visibility")]
        public string Visibility { get; set; }

        #region Depricated Properties

        /// <summary>
        /// The Deprecated members are still serialized under their plain names; this one alone
        /// starts as true on a newly constructed instance.
        /// </summary>
        [DataMember(Name = "useGroupedStyle")]
        public bool DeprecatedUseGroupedStyle { get; set; } = true;

        [DataMember(Name = "headerBackground")]
        public string DeprecatedHeaderBackground { get; set; }

        [DataMember(Name = "detailText")]
        public ScreenDesignTranslationText DeprecatedDetailText { get; set; }
        
        /// <summary>
        /// Nullable, so an absent column binding stays distinct from column zero.
        /// </summary>
        [DataMember(Name = "dsColumnBind")]
        public int? DeprecatedDSColumnBind { get; set; }

        [DataMember(Name = "interaction")]
        public ScreenDesignInteraction DeprecatedInteraction { get; set; }

        [DataMember(Name = "editForm")]
        public string DeprecatedEditForm { get; set; }
    }
    #endregion
}
