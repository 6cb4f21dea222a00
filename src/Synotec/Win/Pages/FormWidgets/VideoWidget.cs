/*
 * Created by the host for key paths ending in "Video"; its override skips the base, so nothing is
 * built or attached.
 */
using Synotec.Mobile;
using Synotec.Mobile.Data.Models;
using Synotec.Mobile.Presenters.FormWidgets;
using Synotec.Win.UI.Helpers;
using System.Windows.Controls;

namespace Synotec.Win.Pages.FormWidgets
{
    public class VideoWidget : FormWidgetBase
    {
        public VideoWidget()
        {
            
        }
        public override void ConfigAndAttach(FormVWidget vWidget)
        {

        }
    }
}
