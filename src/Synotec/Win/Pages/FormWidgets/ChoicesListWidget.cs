/*
 * Shows a choice V-widget as a grid of check-box list rows, one auto-height grid row per choice,
 * then the barcode button if present. The grid is rebuilt whenever the V-layout's children change.
 */
using Synotec.Mobile;
using Synotec.Mobile.Presenters;
using Synotec.Mobile.Presenters.FormWidgets;
using Synotec.Mobile.UI;
using Synotec.Win.UI;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Synotec.Win.Pages.FormWidgets
{
    public class ChoicesListWidget : FormWidgetBase
    {
        private Grid items;
        public override void ConfigAndAttach(FormVWidget vWidget)
        {
            base.ConfigAndAttach(vWidget);
            var choices = (ChoiceVWidget)vWidget;
            items = new Grid();
            AddToHorizontalLayout(items);
            choices.ChoiceList.ChildrenChanged = OnVCheckBoxItemsChanged;
            OnVCheckBoxItemsChanged(choices.ChoiceList);
            AddButton(choices.BarcodeBtn);
        }
        private void OnVCheckBoxItemsChanged(VDynamicLayout<VCheckBoxListItem> a)
        {
            // One row per choice, each the item's own row (its check box and label).
            items.Children.Clear();
            items.RowDefinitions.Clear();
            foreach (var item in a.Children)
            {
                items.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // If the native row already sits in a panel, for example from an earlier rebuild,
                // it is taken out first, because a WPF element can have only one logical parent
                // and adding it again would throw.
                var row = item.ToNative();
                (row.Parent as Panel)?.Children.Remove(row);
                Grid.SetRow(row, items.RowDefinitions.Count - 1);
                items.Children.Add(row);
            }
        }
        public ChoicesListWidget()
        {
            
        }
    }
}
