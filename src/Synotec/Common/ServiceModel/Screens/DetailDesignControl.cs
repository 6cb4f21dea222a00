namespace Synotec.Common.ServiceModel.Screens
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Each member is stored under its DataMember name, not its property name. Those key strings
    /// must stay unchanged for saved screen designs to keep loading.
    /// </summary>
    [DataContract]
    public class DetailDesignControl : ScreenDesignControlBase
    {
        [DataMember(Name = "type")]
        public DetailDesignControlType Type {	get {return default;} set { } }

        [DataMember(Name = "dataSource")]
        public string DataSource {	get {return default;} set { } }

        [DataMember(Name = "label")]
        public ScreenDesignTranslationText Label {	get {return default;} set { } }

        [DataMember(Name = "labelStyle")]
        public ScreenDesignFontStyle LabelStyle {	get {return default;} set { } }

        [DataMember(Name = "displayIcon")]
        public string DisplayIcon {	get {return default;} set { } }



        [DataMember(Name = "bgColor")]
        public string BgColor {	get {return default;} set { } }

        [DataMember(Name = "format")]
        public string Format {	get {return default;} set { } }

        [DataMember(Name = "visibility")]
        public string Visibility {	get {return default;} set { } }

        [DataMember(Name = "rightBtn0")]
        public ScreenDesignButton RightBtn0 {	get {return default;} set { } }

        #region Depricated Properties

        /// <summary>
        /// These legacy keys still let older documents deserialize. The "Deprecated" prefix exists
        /// only on the property names, never in the stored keys.
        /// </summary>
        [DataMember(Name = "useGroupedStyle")]
        public bool DeprecatedUseGroupedStyle {	get {return true;} set { } }

        [DataMember(Name = "headerBackground")]
        public string DeprecatedHeaderBackground {	get {return default;} set { } }

        [DataMember(Name = "detailText")]
        public ScreenDesignTranslationText DeprecatedDetailText {	get {return default;} set { } }
        
        [DataMember(Name = "dsColumnBind")]
        public int? DeprecatedDSColumnBind {	get {return default;} set { } }

        [DataMember(Name = "interaction")]
        public ScreenDesignInteraction DeprecatedInteraction {	get {return default;} set { } }

        [DataMember(Name = "editForm")]
        public string DeprecatedEditForm {	get {return default;} set { } }
    }
    #endregion
}
