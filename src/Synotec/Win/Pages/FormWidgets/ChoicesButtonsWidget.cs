/*
 * Shows a choice V-widget as a vertical stack of full-width buttons, one per option, followed by a
 * barcode button when the V-widget has one. The stack is rebuilt whenever the V-layout of option
 * buttons reports a change, so the native buttons mirror its current children.
 */
using Synotec.Mobile;
using Synotec.Mobile.Presenters.FormWidgets;
using Synotec.Mobile.UI;
using Synotec.Win.UI;
using Synotec.Win.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Synotec.Win.Pages.FormWidgets
{
    public class ChoicesButtonsWidget : FormWidgetBase
    {
        private StackPanel itemsLayout;
        public override void ConfigAndAttach(FormVWidget vWidget)
        {
            base.ConfigAndAttach(vWidget);
            var choices = (ChoiceVWidget)vWidget;
            itemsLayout = new StackPanel { Orientation = Orientation.Vertical };
            AddToHorizontalLayout(itemsLayout);
            // Assigning the handler replaces any earlier one rather than adding to it; the direct
            // call that follows builds the buttons for the options present now.
            choices.OptionBtns.ChildrenChanged = OnVButtonItemsChanged;
            OnVButtonItemsChanged(choices.OptionBtns);
            AddButton(choices.BarcodeBtn);
        }
        private void OnVButtonItemsChanged(VDynamicLayout<VButton> a)
        {
            // The buttons are made again for the current options.
            itemsLayout.Children.Clear();
            foreach (var vButton in a.Children)
            {
                var button = new IconButton { Margin = new Thickness(0, 3, 0, 3), MinHeight = 40, HorizontalAlignment = HorizontalAlignment.Stretch };
                itemsLayout.Children.Add(button);
                vButton.Attach(button);
            }
        }
        public ChoicesButtonsWidget()
        {
            
        }
    }
}
