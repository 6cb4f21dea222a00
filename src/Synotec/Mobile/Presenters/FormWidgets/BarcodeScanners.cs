using Xamarin.Forms;
using ZXing;
using Synotec.Mobile.UI;
using System.Collections.Generic;

namespace Synotec.Mobile.Presenters.FormWidgets
{
	/// <summary>
	/// Shared base for both barcode field styles, holding the label that shows the scanned value.
	/// </summary>
	public class BarcodeBaseVWidget : BinaryVWidget
	{
		public const int ICON_WIDTH = 32;
		public const int ICON_HEIGHT = 32;
		private VLabel result;

		public VLabel Result { get => result; set => result = value; }
		/// <summary>The code scanned; DefaultValue is what clearing restores.</summary>
		public string ScannedString { get; set; }
		public string DefaultValue { get; set; }
		/// <summary>The prompt to scan shows.</summary>
		public bool ShowCaptureMessage { get; set; }

		public BarcodeBaseVWidget() : base()
		{
		}
	}

	/// <summary>
	/// Scan started from a button.
	/// </summary>
	public class BarcodeCaptureVWidget : BarcodeBaseVWidget
	{
		private VButton scanBtn;

		public VButton ScanBtn { get => scanBtn; set => scanBtn = value; }
		/// <summary>
		/// The text of the scan button and, on a device with its own scanner, of the prompt.
		/// </summary>
		public string ScanMessage { get; set; }

		public BarcodeCaptureVWidget() : base()
		{
		}
	}

	/// <summary>
	/// Scanner embedded in the form itself.
	/// </summary>
	public class BarcodeInlineVWidget : BarcodeBaseVWidget
	{
		private VBarcodeScanner scanner;

		public VBarcodeScanner Scanner { get => scanner; set => scanner = value; }
		/// <summary>A code typed, or sent by a scanner that types it (ending with Enter).</summary>
		public VTextBox Typed { get; set; }

		public BarcodeInlineVWidget() : base()
		{
		}
	}

	public class BarcodeConfig
	{
		private List<BarcodeFormat> supportedFormats;
		private int[] allowedLengths;

		public List<BarcodeFormat> SupportedFormats { get => supportedFormats; set => supportedFormats = value; }
		public int[] AllowedLengths { get => allowedLengths; set => allowedLengths = value; }

				public BarcodeConfig(List<BarcodeFormat> supportedFormats, int? minLength)
				{
					SupportedFormats = supportedFormats;
					// A minimum length is passed on as the one length allowed.
					AllowedLengths = minLength.HasValue ? new[] { minLength.Value } : null;
				}

		/// <summary>
		/// The question the scan is for, shown as the scanner's title.
		/// </summary>
		public string FieldName { get; set; }
				/// <summary>
				/// Builds a new list on each call, so changes made by one caller never reach
				/// another.
				/// </summary>
				private static List<BarcodeFormat> GetDefaultFormats()
		{
		return new List<BarcodeFormat>()
			{
				BarcodeFormat.All_1D,
			};


		}

		/// <summary>
		/// A new BarcodeConfig on every read. It uses all one-dimensional ZXing formats and passes
		/// a null minimum length.
		/// </summary>
		public static BarcodeConfig Default {
			get {
				return new BarcodeConfig(GetDefaultFormats(),
				null
				);
			}
		}
	}
}
