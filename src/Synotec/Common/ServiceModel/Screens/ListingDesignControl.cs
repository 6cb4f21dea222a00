using System.Runtime.Serialization;

namespace Synotec.Common.ServiceModel.Screens
{
    /// <summary>
    /// Represents the design for a single listing control
    /// </summary>
	[DataContract]
	public class ListingDesignControl : ScreenDesignControlBase
    {
        /// <summary>
        /// Gets or sets the type of the control
        /// </summary>
        [DataMember(Name = "type")]
        public ListingDesignControlType Type { get; set; }

        /// <summary>
        /// The control types under the names the listing asks for them.
        /// </summary>
        public static class ControlTypes
        {
            public const ListingDesignControlType FilterBar = ListingDesignControlType.filterBar;
        }

        /// <summary>
        /// Gets or sets the data source of the control
        /// </summary>
        [DataMember(Name = "dataSource")]
        public string DataSource { get; set; }

        /// <summary>
        /// Gets or sets whether the data source style (highlight) conditions should be disabled
        /// </summary>
        [DataMember(Name = "dsDisableCondStyles")]
        public bool? DSDisableCondStyles { get; set; }

        /// <summary>
        /// Gets or sets whether the list searching should be enabled
        /// </summary>
        [DataMember(Name = "showSearch")]
        public bool? ShowSearch { get; set; }

        /// <summary>
        /// Gets or sets the search regex used for list searching
        /// </summary>
        [DataMember(Name = "searchRegex")]
        public string SearchRegex { get; set; }

        /// <summary>
        /// Gets or sets whether the list should allow the user to set a filter
        /// </summary>
        [DataMember(Name = "allowFilter")]
        public bool? AllowFilter { get; set; }

        /// <summary>
        /// Gets or sets whether the defaultFilter should be used as the first filter when the
        /// user selected a filter, overriding their previous or any group by values
        /// </summary>
        [DataMember(Name = "overrideDefaultFilter")]
        public bool? OverrideDefaultFilter { get; set; }

        /// <summary>
        /// Gets or sets the default filter to use with this list
        /// </summary>
        [DataMember(Name = "defaultFilter")]
        public string DefaultFilter { get; set; }

        /// <summary>
        /// Gets or sets the "group by" column
        /// </summary>
        [DataMember(Name = "dsGroupBind")]
        public RowSortOrder DSGroupBind { get; set; }

        /// <summary>
        /// Gets or sets the style for the group by text
        /// </summary>
        [DataMember(Name = "dsGroupStyle")]
        public ScreenDesignFontStyle DSGroupStyle { get; set; }

        /// <summary>
        /// Gets or sets the background color for the group by area
        /// </summary>
        [DataMember(Name = "dsGroupBg")]
        public string DSGroupBg { get; set; }

        /// <summary>
        /// Gets or sets what object on the listing design the group by conditional styles should be applied to
        /// </summary>
        [DataMember(Name = "groupCondTarget")]
        public ScreenDesignStyleTarget GroupConditionalTarget { get; set; }

        /// <summary>
        /// Gets or sets the "order by" column
        /// </summary>
        [DataMember(Name = "dsOrderBind")]
        public RowSortOrder DSOrderBind { get; set; }

        /// <summary>
        /// Gets or sets the sort priority mechanism used to determine of the order by column should be used, or
        /// if the URL order by should be used
        /// </summary>
        [DataMember(Name = "sortPriority")]
        public string SortPriority { get; set; }

        /// <summary>
        /// Gets or sets which column the main title text should be bound to
        /// </summary>
        [DataMember(Name = "dsTitleBind")]
        public int? DSTitleBind { get; set; }

        /// <summary>
        /// Gets or sets the style for the title text
        /// </summary>
        [DataMember(Name = "dsTitleStyle")]
        public ScreenDesignFontStyle DSTitleStyle { get; set; }

        /// <summary>
        /// Gets or sets which column the main title right text should be bound to
        /// </summary>
        [DataMember(Name = "dsTitleRightBind")]
        public int? DSTitleRightBind { get; set; }

        /// <summary>
        /// Gets or sets the style for the title right text
        /// </summary>
        [DataMember(Name = "dsTitleRightStyle")]
        public ScreenDesignFontStyle DSTitleRightStyle { get; set; }

        /// <summary>
        /// Gets or sets which column the subtitle bar text should be bound to
        /// </summary>
        [DataMember(Name = "dsSubtitleBind")]
        public int? DSSubtitleBind { get; set; }

        /// <summary>
        /// Gets or sets the style for the subtitle text
        /// </summary>
        [DataMember(Name = "dsSubtitleStyle")]
        public ScreenDesignFontStyle DSSubtitleStyle { get; set; }

        /// <summary>
        /// Gets or sets which column the subtitle bar right text should be bound to
        /// </summary>
        [DataMember(Name = "dsSubtitleRightBind")]
        public int? DSSubtitleRightBind { get; set; }

        /// <summary>
        /// Gets or sets the style for the subtitle right text
        /// </summary>
        [DataMember(Name = "dsSubtitleRightStyle")]
        public ScreenDesignFontStyle DSSubtitleRightStyle { get; set; }

        /// <summary>
        /// Gets or sets which column the thumbnail should be bound to
        /// </summary>
        [DataMember(Name = "dsThumbnailBind")]
        public int? DSThumbnailBind { get; set; }

        /// <summary>
        /// Gets or sets the background color of the rows.  If the dsRowBgBind column is set
        /// then the color in the binding column will be used instead.
        /// </summary>
        [DataMember(Name = "dsRowBg")]
        public string DSRowBg { get; set; }

        /// <summary>
        /// Gets or sets which column the row color should come from.  This overrides the dsRowBg
        /// color if used.
        /// </summary>
        [DataMember(Name = "dsRowBgBind")]
        public int? DSRowBgBind { get; set; }

        /// <summary>
        /// Gets or sets the interaction when the user taps on a single row
        /// </summary>
        [DataMember(Name = "interaction")]
        public ScreenDesignInteraction Interaction { get; set; }

		/// <summary>
		/// Gets or sets which Form Tab to show when the Add button is pressed
		/// </summary>
		[DataMember(Name = "addForm")]
		public string AddForm { get; set; }

		/// <summary>
		/// Gets or sets which column the group by value should be bound to
		/// </summary>
		[DataMember(Name = "dsGroupByBind")]
		public int? DSGroupByBind { get; set; }
	}
}
