using Synotec.Mobile.UI;
using TorriTia.Core;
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
            // base.InitialiseView is not called, so the base capture label is never added; the
            // scanner view is the only child.
            var hs = VStack.AddChildView(new VBarcodeScanner(_v) { DataContext = _v });
            hs.BarcodeControl.BarcodeScanned += rf_OnBarcodeResult;
        }

        private bool CameraVisible(VVisualElement a)
        {
            return _v.DeviceHasCamera;
        }

        private void HandleScannerResult(VBarcodeScanner a)
        {
            // Routes a scanner result through the scan-event handler, with the widget as sender.
            rf_OnBarcodeResult(_v, new EventArgs());
        }
    }
}
