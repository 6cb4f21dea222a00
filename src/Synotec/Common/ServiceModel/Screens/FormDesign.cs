namespace Synotec.Common.ServiceModel.Screens
{
    using System.Runtime.Serialization;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Title, controls and metadata are stored under the keys below. The two lookup methods are not
    /// data members, so they are never serialized.
    /// </summary>
    [DataContract]
    public class FormDesign
    {
        [DataMember(Name = "title")]
        public string Title { get; set; }

        [DataMember(Name = "controls")]
        public List<FormDesignControl> Controls { get; set; }

        [DataMember(Name = "metadata")]
        public List<ScreenDesignMeta> Metadata { get; set; }

        /// <summary>
        /// Name (without ".xml") of the form's XForm template among the screen's files.
        /// </summary>
        [DataMember(Name = "templateName")]
        public string TemplateName { get; set; }

        /// <summary>
        /// The first title bar control, or null when there is none (or no controls).
        /// </summary>
        public FormDesignControl GetTitleBar()
        {
            return Controls?.FirstOrDefault(c => c.Type == FormDesignControlType.titleBar);
        }

        /// <summary>
        /// Every control in design order as one new list (groups and sections are markers in the
        /// same list, so nothing is nested); empty when there are no controls.
        /// </summary>
        public List<FormDesignControl> GetControlsFlattened()
        {
            return Controls == null ? new List<FormDesignControl>() : new List<FormDesignControl>(Controls);
        }

    }
}
