/*
 * Native widget for an audio V-widget: the base frame, then capture, choose, play and clear
 * buttons in that order; AddButton skips any V-button that is null.
 */
using Synotec.Mobile;
using Synotec.Mobile.Presenters.FormWidgets;
using System.Windows.Controls;

namespace Synotec.Win.Pages.FormWidgets
{
    public class AudioWidget : FormWidgetBase
    {
        public AudioWidget()
        {
            
		}
        public override void ConfigAndAttach(FormVWidget vWidget)
        {
            base.ConfigAndAttach(vWidget);
            var audio = (AudioVWidget)vWidget;
            AddButton(audio.CaptureBtn);
            AddButton(audio.ChooseBtn);
            AddButton(audio.PlayBtn);
            AddButton(audio.ClearBtn);
        }
    }
}
