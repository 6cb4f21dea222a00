/*
 * Native widget for a gallery-media V-widget: capture, choose and clear buttons, then the image
 * (at most 240 high), then the info and geo labels, each added only when its V-element is not
 * null.
 */
using Synotec.Mobile;
using Synotec.Mobile.Presenters.FormWidgets;
using System.Windows.Controls;

namespace Synotec.Win.Pages.FormWidgets
{
    public class GalleryMediaWidget : FormWidgetBase
    {
        public GalleryMediaWidget()
        {
            
        }
        public override void ConfigAndAttach(FormVWidget vWidget)
        {
            base.ConfigAndAttach(vWidget);
            var media = (GalleryMediaVWidget)vWidget;
            AddButton(media.CaptureBtn);
            AddButton(media.ChooseBtn);
            AddButton(media.ClearBtn);
            AddImage(media.Image);
            AddLabel(media.InfoText);
            AddLabel(media.GeoText);
        }
    }
}
