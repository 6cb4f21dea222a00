/*
 * Native widget for a sketch V-widget: capture and clear buttons, then the info label and the
 * sketch image, each added only when its V-element is not null and attached to it.
 */
using System.Windows.Controls;
using Synotec.Mobile;
using Synotec.Mobile.Presenters;
using Synotec.Mobile.Presenters.FormWidgets;
using System.Windows.Media.Effects;
using Synotec.Win.UI.Controls;

namespace Synotec.Win.Pages.FormWidgets
{
    public class SketchWidget : FormWidgetBase
    {
        public override void ConfigAndAttach(FormVWidget vWidget)
        {
            base.ConfigAndAttach(vWidget);
            var sketch = (SketchVWidget)vWidget;
            AddButton(sketch.CaptureBtn);
            AddButton(sketch.ClearBtn);
            AddLabel(sketch.InfoText);
            AddImage(sketch.Image);
        }
        public SketchWidget()
        {
            
        }
    }
}
