/*
 * Shows a barcode field with a title label and a scan button that opens the app's barcode capture
 * screen, whose scanned code comes back through HandleBarCodeDelegate to HandleBarCodeResult. The
 * button's text switches between the scan and replace prompts depending on whether an answer
 * exists. On a device with its own scanner, a tap only shows the prompt and moves focus, and no
 * screen is opened.
 */
using Synotec.Mobile.Local;
using Synotec.Mobile.UI;
using TorriTia.Core;
using TorriTia.Core.Model;
using Synotec.Mobile.Main;
using System.Windows;
using Synotec.Common;
using Synotec.Mobile.Abstraction;

namespace Synotec.Mobile.Presenters.FormWidgets
{
    public class BarcodeCaptureWidgetPR : BarcodeWidgetBasePR<BarcodeCaptureVWidget>
    {
        protected override void InitialiseView()
        {
            base.InitialiseView();

            var hs = VStack;
            var qref = _v.Reference;
            // An existing answer gives the replace prompt and no answer gives the scan prompt;
            // HandleBarCodeResult recomputes this after every scan.
            _v.ScanMessage = Answer == null ? AppStrings.Current?.ScanBarcode : AppStrings.Current?.ReplaceBarcode;

            var label = hs.AddChildView(new VLabel(TextType.Title)
            {
                HAlign = Synotec.Common.CxHAlignment.Middle,
                Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black),
                Text = Localisations.UpdateText(_v, "#Barcode_Capture_Base_Text"),
                Name = "btn_text_label"
            });

            var btn = hs.AddChildView(new VButtonA(qref)
            {
                IconPath = "ico_tool_barcode_scan",
                IconWidth = BarcodeBaseVWidget.ICON_WIDTH,
                IconHeight = BarcodeBaseVWidget.ICON_HEIGHT,
                Text = _v.ScanMessage,
                Name = "btn_scan",
                Visible = true,
                HAlign = Synotec.Common.CxHAlignment.Middle
            });
            btn.OnTapped = ScanTapped;
            // Read-only fields hide the button, overriding the Visible set in the initialiser.
            btn.Visible = !IsReadOnly;
            _v.ScanBtn = btn;

        }
        public void ScanTapped(object parameter)
        {
            if (Parent.ActiveDevice.HasOwnBarcodeScanner)
            {
                VLabel label = VStack.FindChildView<VLabel>(e => e.Name == "btn_text_label");
                if (label != null)
                    label.Text = _v.ScanMessage;
            }
            var p = VStack.FindChildView<VButtonA>(e => e.Name == "btn_next");
            if (p != null)
                p.Focus();
            // The barcode screen hands the scanned code to HandleBarCodeResult.
            if (IsReadOnly || Parent.ActiveDevice.HasOwnBarcodeScanner)
                return;
            IsWaitingForData = true;
            // The screen gets the question's text as its field name, along with the delegate,
            // which dispatches to the override below.
            var config = BarcodeConfig.Default;
            config.FieldName = GetTitle();
            AppConfig.Navigation.Navigate(AppView.BarcodeCapture, new object[] { config, HandleBarCodeDelegate });
        }

        public override void HandleBarCodeResult(string scannedCode)
        {
            base.HandleBarCodeResult(scannedCode);
            // A cancelled scan leaves Answer unchanged, so the text stays as it was; a stored code
            // turns it into the replace prompt.
            _v.ScanMessage = Answer == null ? AppStrings.Current?.ScanBarcode : AppStrings.Current?.ReplaceBarcode;
            _v.ScanBtn.Text = _v.ScanMessage;
        }

        private string ScanMessageText(VLabel a)
        {
            return null;
        }

        private bool ScanButtonEnabled(VControl a)
        {
            return true;
        }

        private bool ScanPromptVisible(VVisualElement a)
        {
            return true;
        }

        private void OnScanStateChanged(bool a)
        {
        }
    }
}
