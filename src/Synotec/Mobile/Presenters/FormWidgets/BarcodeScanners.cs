using Xamarin.Forms;
using ZXing;
using ZXing.Mobile;
using Synotec.Mobile.UI;
using System.Collections.Generic;

namespace Synotec.Mobile.Presenters.FormWidgets
{
	/// <summary>
	/// Shared base for both barcode field styles, holding the label that shows the scanned value.
	/// </summary>
	public class BarcodeBaseVWidget : BinaryVWidget
	{
		private VLabel result;

		public VLabel Result { get => result; set => result = value; }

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
				}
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
