/*
 * Created by the host for key paths ending in "Image"; its override skips the base, so nothing is
 * built or attached.
 */
using System.Windows.Controls;

using Synotec.Mobile.Presenters.FormWidgets;
using Synotec.Mobile;

using Synotec.Win.UI.Helpers;
using Synotec.Win.UI;

namespace Synotec.Win.Pages.FormWidgets
{
    public class ImageWidget : FormWidgetBase
    {
        public ImageWidget()
        {
            
        }
        public override void ConfigAndAttach(FormVWidget vWidget)
        {

        }
    }
}
