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
        }

        protected override void InitialisePage()
        {
            Page.Scanner = new VBarcodeScanner { Barcode = this.widgetConfig.Barcode, BarcodeText = this.widgetConfig.BarcodeTypesText };
            AddPresenter(new TitlePR { NavBarTitle = new NavBarTitle
            {
                TitleString = this.widgetConfig.FieldName,
            }, NavLBtn = new NavBtn
            {
                IsArrow = true
            } });
        }

        public override void OnResume()
        {
            // Re-applies the configured values each time the page is shown again.
            this.Page.Scanner.BarcodeText = this.widgetConfig.BarcodeTypesText;
            this.Page.Scanner.Barcode = this.widgetConfig.Barcode;
        }

        public void HandleResult(VBarcodeScanner scanner)
        {
            // The callback gets the scanned value before the screen is popped.
            this.action(scanner.Barcode);
            this.NavBackBtnTapped();
        }

        protected override void NavBackBtnTapped()
        {
            // Back pops the screen without calling the callback, so going back reports no value.
            VApp.Instance.ScreenPopState();
        }

        public override void Release()
        {
        }        
    }
}
