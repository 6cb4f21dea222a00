using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters.FormWidgets
{
	/// <summary>
	/// Binary field that adds a capture button, an info label and a preview image.
	/// </summary>
	public class SketchVWidget : BinaryVWidget
	{
        #region Components

        public VButton CaptureBtn { get; set; }

        public VLabel InfoText { get; set; }

        public VImage Image { get; set; }

        #endregion

        /// <summary>The capture control (its button) and the image the widget shows.</summary>
        public VVisualElement CaptureMap { get => CaptureBtn; }
        public VVisualElement ImageMap { get => Image; }
        /// <summary>A picture taken is cropped (drawn over) before it becomes the answer.</summary>
        public bool CropImage { get; set; }
        /// <summary>Seconds between refreshes of a picture the form sets (0: never).</summary>
        public int DynamicImageInterval { get; set; }
        /// <summary>Where the form's picture for this question comes from.</summary>
        public DynamicSourceRequest DynamicMapSourceRequest { get; set; }
        /// <summary>A picture set by the form (a path or an address).</summary>
        public string BinaryValue { get => DynamicImageContent; set => DynamicImageContent = value; }
    }

}
