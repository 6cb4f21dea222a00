using Synotec.Mobile.UI;
using TorriTia.Core.Model;
using System;

namespace Synotec.Mobile.Presenters.FormWidgets
{
    /// <summary> 
    /// A widget for handling inline barcode scanning
    /// </summary>
    public class BarcodeInlineWidgetPR : BarcodeWidgetBasePR<BarcodeInlineVWidget>
    {
        protected override void InitialiseView()
        {
            // The scanner sits in the form itself, under the result label.
            base.InitialiseView();
            // The native barcode widget shows both looks: a scan button or this scanner.
            _v.KeyPath = typeof(BarcodeBaseVWidget).Namespace + ".BarcodeCapture";
            _v.Scanner = new VBarcodeScanner { ScanOccurred = HandleScannerResult };
            _v.Scanner.Visible = CameraVisible(_v.Scanner);
            VStack.Children.Add(_v.Scanner);
            // A typed or scanner-wedge code is handed on when its edit ends (Enter or leaving the box).
            _v.Typed = VStack.AddChildView(new VTextBox { Visible = !IsReadOnly, EditEnded = HandleTypedResult });
        }

        private bool CameraVisible(VVisualElement a)
        {
            return !IsReadOnly;
        }

        private void HandleScannerResult(VBarcodeScanner a)
        {
            // Routes a scanner result through the scan handler.
            HandleBarCodeResult(a.ScanResult);
        }

        private void HandleTypedResult()
        {
            // Routes a typed code through the scan handler; the box empties for the next code.
            var typed = _v.Typed.Text?.Trim();
            _v.Typed.Text = "";
            HandleBarCodeResult(typed);
        }
    }
}
