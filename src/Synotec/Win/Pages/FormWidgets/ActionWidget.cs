/*
 * Native widget for an action V-widget: after the base frame is built, each of its V-buttons gets
 * an IconButton and its result label gets a text block, all in the answer layout.
 */
using Synotec.Mobile;
using Synotec.Mobile.Presenters.FormWidgets;
using System.Windows.Controls;

namespace Synotec.Win.Pages.FormWidgets
{
    public class ActionWidget : FormWidgetBase
    {
        public override void ConfigAndAttach(FormVWidget vWidget)
        {
            base.ConfigAndAttach(vWidget);
            var action = (ActionVWidget)vWidget;
            // One button per event, then the result.
            foreach (var button in action.Buttons.Children)
                AddButton(button);
            AddLabel(action.Result);
        }
        public ActionWidget()
        {

        }
    }
}
