using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters.FormWidgets
{
	/// <summary>
	/// A section adds only an image and a divider to the base form widget.
	/// </summary>
	public class SectionVWidget : FormVWidget
	{ 
        #region Components
        public VImage Image { get; set; }

        public VDivider Divider { get; set; }
        #endregion

        /// <summary>Shows the widget's values anew (from its presenter).</summary>
        public System.Action UpdateUiCmd { get; set; }
        /// <summary>The section's icon (its image) and whether it is shown.</summary>
        public VVisualElement IconMap { get => Image; }
        public bool IconVisible { get => Image != null && Image.Visible; set { if (Image != null) Image.Visible = value; } }
        /// <summary>Properties of the widget set from a data item's values ("color").</summary>
        public System.Collections.Generic.List<PropertyMap> PropertyMaps { get; set; }
        /// <summary>Put before a property's key: the page (tab) the section is on.</summary>
        public string Prefix { get; set; }
        /// <summary>Seconds between refreshes of a picture the form sets (0: never).</summary>
        public int DynamicImageInterval { get; set; }
        /// <summary>The section's own picture (its icon: a path or an address), and where one the form sets comes from.</summary>
        public string DynamicImageContent { get; set; }
        public DynamicSourceRequest DynamicMapSourceRequest { get; set; }
        public object SourceAsObject { get; set; }
        public bool HasDynamicImageValue { get => DynamicMapSourceRequest != null; }
        public bool HasDynamicImage { get => HasDynamicImageValue; }
        /// <summary>The section has a picture (its icon or one the form sets), and it is to be shown.</summary>
        public bool HasBinary { get => !string.IsNullOrEmpty(DynamicImageContent) || HasDynamicImage; }
        public bool ImageVisible { get; set; }
        public OrientationTypes OrientationType { get; set; }
    }

    public enum OrientationTypes
    {
        Vertical,
        Horizontal
    }

    /// <summary>
    /// A property of a widget (ExternalPropertyName, e.g. "color") whose value is read under a key
    /// from a data item (ExternalPropertyValueRequest).
    /// </summary>
    public class PropertyMap
    {
        public string ExternalPropertyName { get; set; }
        public PropertyValueRequest ExternalPropertyValueRequest { get; set; }
    }

    public class PropertyValueRequest
    {
        public string Key { get; set; }
        public string Result { get; set; }
    }

    public static class FormWidgetUtility
    {
        /// <summary>
        /// Each mapped property takes the data item's value under its key.
        /// </summary>
        public static void ApplyWidgetStateProperties(FormStateManager dataManager, ODKCollect.Logic.FormController runtime,
            Synotec.Mobile.Data.DataElement item, VVisualElement iconMap, System.Collections.Generic.List<PropertyMap> propertyMaps)
        {
            if (item == null || propertyMaps == null)
                return;
            foreach (var map in propertyMaps)
            {
                if (map.ExternalPropertyValueRequest != null)
                    map.ExternalPropertyValueRequest.Result = item.GetValue(map.ExternalPropertyValueRequest.Key);
            }
        }
    }
}
