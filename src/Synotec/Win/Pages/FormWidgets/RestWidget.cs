using Synotec.Mobile;
using Synotec.Mobile.Presenters.FormWidgets;

namespace Synotec.Win.Pages.FormWidgets
{
    /// <summary>
    /// Shows a REST widget: its button sends the request. Created by name through FormWidgetHost;
    /// keep the parameterless constructor.
    /// </summary>
    public class RestWidget : FormWidgetBase
    {
        public override void ConfigAndAttach(FormVWidget vWidget)
        {
            base.ConfigAndAttach(vWidget);
            var rest = (RestVWidget)vWidget;
            AddButton(rest.SendBtn);
        }
        public RestWidget()
        {

        }
    }
}
