namespace Synotec.Common.ServiceModel.Screens
{
    using System.Runtime.Serialization;
    using System.Collections.Generic;

    /// <summary>
    /// Title, controls and metadata are stored under the keys below. The two lookup methods are not
    /// data members, so they are never serialized.
    /// </summary>
    [DataContract]
    public class FormDesign
    {
        [DataMember(Name = "title")]
        public string Title { get {return default;} set{} }

        [DataMember(Name = "controls")]
        public List<FormDesignControl> Controls { get {return default;} set{} }

        [DataMember(Name = "metadata")]
        public List<ScreenDesignMeta> Metadata { get {return default;} set { } }

        public FormDesignControl GetTitleBar()
        {
            return default;
        }

        public List<FormDesignControl> GetControlsFlattened()
        {
            return default;
        }

    }
}
