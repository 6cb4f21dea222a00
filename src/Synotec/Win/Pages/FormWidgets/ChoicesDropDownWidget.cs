/*
 * Shows a choice V-widget as one left-aligned picker attached to its drop-down V-element, then the
 * barcode button if the V-widget has one; the picker, not this widget, holds the options.
 */
using Synotec.Mobile;
using Synotec.Mobile.Presenters.FormWidgets;
using System.Windows.Controls;
using Synotec.Win.UI.Controls;

namespace Synotec.Win.Pages.FormWidgets
{
    public class ChoicesDropDownWidget : FormWidgetBase
    {
        public override void ConfigAndAttach(FormVWidget vWidget)
        {
            base.ConfigAndAttach(vWidget);
            var choices = (ChoiceVWidget)vWidget;
            var picker = new PickerView { MinWidth = 240, HorizontalAlignment = System.Windows.HorizontalAlignment.Left };
            AddToHorizontalLayout(picker);
            choices.DropDown.Attach(picker);
            AddButton(choices.BarcodeBtn);
        }
        public ChoicesDropDownWidget()
        {
            
		}
    }
}
