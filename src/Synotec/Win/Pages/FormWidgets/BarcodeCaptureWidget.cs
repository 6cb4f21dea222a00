using Synotec.Mobile;
using Synotec.Mobile.Presenters.FormWidgets;
using System.Linq;
using System.Windows.Controls;
using Synotec.Win.UI.Controls;
using Synotec.Mobile.UI;

namespace Synotec.Win.Pages.FormWidgets
{
    /// <summary>
    /// FormWidgetHost creates this by name, so keep the class name and parameterless constructor.
    /// </summary>
    public class BarcodeCaptureWidget : FormWidgetBase
    {
        public BarcodeCaptureWidget()
        {
            
        }
        private VBarcodeScanner _scanner;

        /// <summary>
        /// An inline scanner stops when its page is left.
        /// </summary>
        public override void OnDetach()
        {
            _scanner?.StopScanning();
        }

        public override void ConfigAndAttach(FormVWidget vWidget)
        {
            base.ConfigAndAttach(vWidget);
            var barcode = (BarcodeBaseVWidget)vWidget;
            // The hint label the presenter adds, then the scanned text and the scan button, or
            // the scanner itself for an inline scan.
            foreach (var label in barcode.Children.OfType<VLabel>().Where(l => !(l is VButton) && l != barcode.Result && l != barcode.TitleText && l != barcode.HelpText))
                AddLabel(label);
            AddLabel(barcode.Result);
            var inline = barcode as BarcodeInlineVWidget;
            if (inline != null)
            {
                var scanner = new BarcodeScanner { Height = 240, MinWidth = 320 };
                AddToHorizontalLayout(scanner);
                inline.Scanner.Attach(scanner);
                // The camera part comes with the scanner's template, applied once it is loaded; a
                // screen that covers the form unloads it and frees the camera.
                scanner.Loaded += (s, e) => inline.Scanner.StartScanning();
                scanner.Unloaded += (s, e) => inline.Scanner.StopScanning();
                _scanner = inline.Scanner;
                var typed = new TextBox { MinWidth = 240, HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch };
                // A scanner wedge ends its code with Enter; leaving the box ends the edit too.
                typed.KeyDown += (s, e) => { if (e.Key == System.Windows.Input.Key.Enter) inline.Typed.OnEditEnded(); };
                AddToHorizontalLayout(typed);
                inline.Typed.Attach(typed);
            }
            AddButton((barcode as BarcodeCaptureVWidget)?.ScanBtn);
            AddButton(barcode.ClearBtn);
        }
    }
}
