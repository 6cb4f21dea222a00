using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Synotec.Common.ServiceModel.Screens
{
    /// <summary>
    /// Represents a mapping design
    /// </summary>
    [DataContract]
    public class MappingDesign
    {
        /// <summary>
        /// Gets or sets the title of the mapping design
        /// </summary>
        [DataMember(Name = "title")]
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the list of mapping controls as part of this design
        /// </summary>
        [DataMember(Name = "controls")]
        public List<MappingDesignControl> Controls { get; set; }

        /// <summary>
        /// Gets or sets the list of metadata to further describe this design
        /// </summary>
        [DataMember(Name = "metadata")]
        public List<ScreenDesignMeta> Metadata { get; set; }

        /// <summary>
        /// Gets or sets the data source the design shows, with the columns it uses
        /// </summary>
        [DataMember(Name = "dataSource")]
        public ScreenDesignDataSource DataSource { get; set; }
        
        /// <summary>
        /// Gets the title bar control, if any
        /// </summary>
        public MappingDesignControl GetTitleBar()
        {
            // Returns null when Controls is null or holds no title bar. With duplicates, the first
            // in list order wins.
            return Controls?.Find(c => c.Type == MappingDesignControlType.titleBar);
        }

        /// <summary>
        /// Gets the filter bar control, if any
        /// </summary>
        /// <returns>Filter bar control</returns>
        public MappingDesignControl GetFilterBar()
        {
            // Only the first match in list order is returned.
            return Controls?.Find(c => c.Type == MappingDesignControlType.filterBar);
        }

        /// <summary>
        /// Gets the pin control, if any
        /// </summary>
        /// <returns>Pin control</returns>
        public MappingDesignControl GetPin()
        {
            // Null when Controls is null or has no pin.
            return Controls?.Find(c => c.Type == MappingDesignControlType.mapPin);
        }
    }
}
