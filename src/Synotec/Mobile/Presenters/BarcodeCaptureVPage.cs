/*
 * Page model for the barcode capture screen; it only holds the scanner element, which
 * BarcodeCapturePR assigns, configures and starts.
 */
using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters
{
    public class BarcodeCaptureVPage : VPage
    {
        private VBarcodeScanner barcodeScannerField;
        public VBarcodeScanner Scanner
        {
            get
            {
                return barcodeScannerField;
            }
            set
            {
                barcodeScannerField = value;
            }
        }
    }
}
