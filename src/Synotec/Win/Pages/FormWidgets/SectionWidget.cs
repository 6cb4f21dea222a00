/*
 * Shows a section V-widget as a heading. The question text is enlarged to 20, followed by the
 * section image if present and a thin gray divider attached to the V-widget's divider element.
 */
using Synotec.Mobile;
using Synotec.Mobile.Presenters.FormWidgets;
using Synotec.Win.UI.Controls;
using System.Windows.Controls;

namespace Synotec.Win.Pages.FormWidgets
{
    public class SectionWidget : FormWidgetBase
    {      
        public override void ConfigAndAttach(FormVWidget vWidget)
        {
            base.ConfigAndAttach(vWidget);
            var section = (SectionVWidget)vWidget;
            _QuestionText.FontSize = 20;
            AddImage(section.Image);
            var divider = new Border { Height = 1, Background = System.Windows.Media.Brushes.LightGray, Margin = new System.Windows.Thickness(0, 5, 0, 5) };
            AddToHorizontalLayout(divider);
            section.Divider.Attach(divider);
        }
        public SectionWidget()
        {
            
		}
    }
}
