using System;
using Synotec.Mobile.UI;
using Synotec.Mobile.Presenters;
using Synotec.Mobile.Presenters.FormWidgets;

namespace Synotec.Mobile.Presenters
{
    public class BarcodeCapturePR : PagePresenterBase<object, BarcodeCaptureVPage>
    {
        private Action<string> action;
        private BarcodeConfig widgetConfig;

        protected override void InitialiseModel(object[] parameters)
        {
            // parameters[0] must be the BarcodeConfig and parameters[1] the Action<string>
            // callback. Any other order or count throws on the cast or index.
            this.widgetConfig = (BarcodeConfig)parameters[0];
            this.action = (Action<string>)parameters[1];
            Page = new BarcodeCaptureVPage();
        }

        protected override void InitialisePage()
        {
            Page.Scanner = new VBarcodeScanner { SupportedFormats = this.widgetConfig.SupportedFormats, AllowedLengths = this.widgetConfig.AllowedLengths };
            // The question is the nav bar's title; its back button returns to the form.
            Title = this.widgetConfig.FieldName;
        }

        public override void OnResume()
        {
            // Re-applies the configured values each time the page is shown again (the scanner
            // keeps them only once attached), and scans with them.
            this.Page.Scanner.AllowedLengths = this.widgetConfig.AllowedLengths;
            this.Page.Scanner.SupportedFormats = this.widgetConfig.SupportedFormats;
            this.Page.Scanner.StartScanning();
        }

        public void HandleResult(VBarcodeScanner scanner)
        {
            // A frame decoded after the screen was left is dropped.
            if (this.IsExiting) return;
            // The callback gets the scanned value before the screen is popped.
            scanner.StopScanning();
            this.action(scanner.ScanResult);
            this.NavBackBtnTapped();
        }

        protected override void NavBackBtnTapped()
        {
            // Back pops the screen without calling the callback, so going back reports no value.
            this.Page?.Scanner.StopScanning();
            AppConfig.Navigation.GoBack();
        }

        public override void Release()
        {
            base.Release();
        }        
    }
}
