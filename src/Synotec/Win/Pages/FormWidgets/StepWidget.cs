/*
 * Shows a step V-widget as one horizontal row of buttons, one per option, rebuilt from the option
 * V-layout's children each time it reports a change.
 */
using Synotec.Mobile;
using Synotec.Mobile.Presenters;
using Synotec.Mobile.Presenters.FormWidgets;
using Synotec.Win.UI.Controls;
using Synotec.Win.UI;
using System.Windows;
using System.Windows.Controls;

namespace Synotec.Win.Pages.FormWidgets
{
    public class StepWidget : FormWidgetBase
    {    
        public override void ConfigAndAttach(FormVWidget vWidget)
        {
            base.ConfigAndAttach(vWidget);
            var steps = (StepVWidget)vWidget;
            var stepsLayout = new StackPanel { Orientation = Orientation.Horizontal };
            AddToHorizontalLayout(stepsLayout);
            steps.OptionBtns.ChildrenChanged = a =>
            {
                stepsLayout.Children.Clear();
                foreach (var vButton in a.Children)
                {
                    var button = new IconButton { Margin = new System.Windows.Thickness(0, 0, 5, 0), MinWidth = 80 };
                    stepsLayout.Children.Add(button);
                    vButton.Attach(button);
                }
            };
            // Called only after the handler is assigned, so a change raised here reaches the new
            // handler.
            steps.OptionBtns.OnChildrenChanged();
        }
        public StepWidget()
        {
            
		}
    }
}
