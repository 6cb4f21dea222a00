using System;
using System.Drawing;
using System.Runtime.Serialization;

namespace Synotec.Common.ServiceModel.Screens
{
    /// <summary>
    /// Wire keys come from the DataMember Name values, so renaming a property leaves the payload
    /// unchanged, while editing a Name breaks any client that reads the old key. The nullable flags
    /// and column numbers let a payload leave a setting unset, and null is not the same as false or
    /// column 0. Type and MapType are not nullable, so an absent value arrives as the enum's zero
    /// value. The *Bind members are column numbers into the source named by DataSource, so
    /// reordering that source's columns shifts what they point at. SearchRegex and DefaultFilter
    /// are carried as raw text and are not parsed or checked here.
    /// </summary>
    [DataContract]
    public class MappingDesignControl : ScreenDesignControlBase
    {
        /// <summary>
        /// Type of the map (scatter, choropleth)
        /// </summary>
        [DataMember(Name = "type")]
        public MappingDesignControlType Type { get; set; }

        /// <summary>
        /// Name of the datasource that contains the points being displayed
        /// </summary>
        [DataMember(Name = "dataSource")]
        public string DataSource { get; set; }

        /// <summary>
        /// Whether or not to show the user pin on the map
        /// </summary>
        [DataMember(Name = "showUser")]
        public bool? ShowUser { get; set; }

        /// <summary>
        /// Type of map to display for this control
        /// </summary>
        [DataMember(Name = "mapType")]
        public GeoMapType MapType { get; set; }

        /// <summary>
        /// Whether or not searching is supported on the map
        /// </summary>
        [DataMember(Name = "showSearch")]
        public bool? ShowSearch { get; set; }

        /// <summary>
        /// Regex that allows input to control zooming
        /// </summary>
        [DataMember(Name = "searchRegex")]
        public string SearchRegex { get; set; }

        /// <summary>
        /// Allow JSV filtering in search
        /// </summary>
        [DataMember(Name = "allowFilter")]
        public bool? AllowFilter { get; set; }

        /// <summary>
        /// Overrides server-side filter preset
        /// </summary>
        [DataMember(Name = "overrideDefaultFilter")]
        public bool? OverrideDefaultFilter { get; set; }

        /// <summary>
        /// Default JSV filter
        /// </summary>
        [DataMember(Name = "defaultFilter")]
        public string DefaultFilter { get; set; }

        /// <summary>
        /// Source column number that represents the coordinate
        /// </summary>
        [DataMember(Name = "coordBind")]
        public int? CoordBind { get; set; }

        /// <summary>
        /// Source column number that represents the title 
        /// </summary>
        [DataMember(Name = "titleBind")]
        public int? TitleBind { get; set; }

        /// <summary>
        /// The style of the title text in a marked pin
        /// </summary>
        [DataMember(Name = "titleStyle")]
        public ScreenDesignFontStyle TitleStyle { get; set; }

        /// <summary>
        /// Source column number that represents an optional subtitle in the marked pin
        /// </summary>
        [DataMember(Name = "subtitleBind")]
        public int? SubtitleBind { get; set; }

        /// <summary>
        /// The style of the subtitle text in a marked pin
        /// </summary>
        [DataMember(Name = "subtitleStyle")]
        public ScreenDesignFontStyle SubtitleStyle { get; set; }

        /// <summary>
        /// The color of a pin displayed on the map - as a hot color
        /// </summary>
        [DataMember(Name = "pinColor")]
        public string PinColor { get; set; }

        /// <summary>
        /// The datasource column that contains a hot color for each indivudal point
        /// </summary>
        [DataMember(Name = "pinColorBind")]
        public int? PinColorBind { get; set; }

        /// <summary>
        /// Disables conditional styles (such as Hot Color datasource columns)
        /// </summary>
        [DataMember(Name = "disableCondStyles")]
        public bool? DisableCondStyles { get; set; }

        /// <summary>
        /// The color of a cluster
        /// </summary>
        [DataMember(Name = "clusterColor")]
        public string ClusterColor { get; set; }

        /// <summary>
        /// The font style of a cluster number
        /// </summary>
        [DataMember(Name = "clusterStyle")]
        public ScreenDesignFontStyle ClusterStyle { get; set; }

        /// <summary>
        /// A client to server interaction triggered by the selection of a specific point
        /// </summary>
        [DataMember(Name = "interaction")]
        public ScreenDesignInteraction Interaction { get; set; }
    }
}
