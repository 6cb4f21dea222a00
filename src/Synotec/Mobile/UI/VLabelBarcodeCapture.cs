using Synotec.Mobile.Presenters.FormWidgets;
using TorriTia.Core.Model.Instance;

namespace Synotec.Mobile.UI
{
    /// <summary>
    /// The label of a barcode widget that shows what was scanned, for the question at Reference,
    /// filled by the widget (Widget) that scans.
    /// </summary>
    public class VLabelBarcodeCapture : VLabel
    {
        public VLabelBarcodeCapture(TreeReference reference, IBinaryWidgetPR widget)
        {
            Reference = reference;
            Widget = widget;
        }

        public TreeReference Reference { get; private set; }
        public IBinaryWidgetPR Widget { get; private set; }
    }
}
