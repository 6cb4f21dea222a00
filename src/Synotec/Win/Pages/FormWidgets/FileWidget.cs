/*
 * Native widget for a file V-widget: the base frame, then choose, view and clear buttons in that
 * order, each skipped by AddButton when its V-button is null.
 */
using Synotec.Mobile;
using Synotec.Mobile.Presenters.FormWidgets;
using Synotec.Mobile.UI;
using System.Windows;
using System.Windows.Controls;

namespace Synotec.Win.Pages.FormWidgets
{
    public class FileWidget : FormWidgetBase
    {
        public FileWidget()
        {

        }
        public override void ConfigAndAttach(FormVWidget vWidget)
        {
            base.ConfigAndAttach(vWidget);
            var file = (FileVWidget)vWidget;
            AddButton(file.ChooseBtn);
            AddButton(file.ViewBtn);
            AddButton(file.ClearBtn);
        }
    }
}
