using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Synotec.Common.ServiceModel.Screens
{
    /// <summary>
    /// A text shown on a screen design, stored under "text" in the design's payload.
    /// </summary>
    [DataContract]
    public class ScreenDesignTranslationText
    {
        [DataMember(Name = "text")]
        public string Text { get; set; }
    }

    /// <summary>
    /// The data source a listing, detail or mapping design shows: the names of the columns it uses.
    /// </summary>
    [DataContract]
    public class ScreenDesignDataSource
    {
        [DataMember(Name = "columns")]
        public List<string> Columns { get; set; }
    }

    /// <summary>
    /// One metadata entry of a screen design.
    /// </summary>
    [DataContract]
    public class ScreenDesignMeta
    {
    }

    /// <summary>
    /// Base of the controls in listing, detail, form, icon board and mapping designs.
    /// </summary>
    [DataContract]
    public class ScreenDesignControlBase
    {
        /// <summary>
        /// The buttons a title bar control puts on the nav bar: left, right and second right.
        /// </summary>
        [DataMember(Name = "leftBtn0")]
        public ScreenDesignButton LeftBtn0 { get; set; }

        [DataMember(Name = "rightBtn0")]
        public ScreenDesignButton RightBtn0 { get; set; }

        [DataMember(Name = "rightBtn1")]
        public ScreenDesignButton RightBtn1 { get; set; }
    }

    /// <summary>
    /// A condition (formula in Rule) and what it selects for a column when it holds: a style, a
    /// colour or an interaction.
    /// </summary>
    public class ScreenDesignRules
    {
        public string Rule { get; set; }

        public ScreenDesignFontStyle Style { get; set; }

        public string Colour { get; set; }

        public ScreenDesignInteraction Interaction { get; set; }
    }
}
