using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters.FormWidgets
{
	/// <summary>
	/// Base for fields whose value can be removed; subclasses share its clear button.
	/// </summary>
	public class BinaryVWidget : FormVWidget
	{
		private VButton clearBtn;

		public VButton ClearBtn { get => clearBtn; set => clearBtn = value; }
		/// <summary>The stored file name, its full path, and where a background fetch or recording writes it (from the presenter).</summary>
		public string BinaryData { get => (Presenter as IBinaryWidgetPR)?.BinaryData; }
		public string BinaryPath { get => (Presenter as IBinaryWidgetPR)?.BinaryPath; }
		public string BackgroundBinaryPath { get => (Presenter as IBinaryWidgetPR)?.BackgroundBinaryPath; }
		/// <summary>The widget has a file.</summary>
		public bool IsSet { get => BinaryData != null; }
		/// <summary>What the question accepts: sources, file types, lengths.</summary>
		public TorriTia.Core.Model.DataTypes.BinaryReference BinaryReference { get; set; }
		/// <summary>A recording can be played back here.</summary>
		public bool OfferPlayback { get; set; } = true;
		/// <summary>The file's state (broken, invalid) shows on its buttons.</summary>
		public bool ShowFileMessage { get; set; }
		/// <summary>The widget's image (its file, or one set by the form: DynamicImageContent) is shown.</summary>
		public bool ImageVisible { get; set; }
		public string DynamicImageContent { get; set; }
		public bool HasDynamicImageValue { get => !string.IsNullOrEmpty(DynamicImageContent); }
		public bool HasDynamicImage { get => HasDynamicImageValue || IsSet; }

		public BinaryVWidget() : base()
		{
		}
	}
}
