using Synotec.Mobile.Presenters.FormWidgets;
using TorriTia.Core.Model.Instance;

namespace Synotec.Mobile.UI
{
    /// <summary>
    /// The label of a barcode widget that shows what was scanned, for the question at reference,
    /// filled by the widget that scans.
    /// </summary>
    public class VLabelBarcodeCapture : VLabel
    {
        public VLabelBarcodeCapture(TreeReference reference, IBinaryWidgetPR widget)
        {
        }
    }
}
