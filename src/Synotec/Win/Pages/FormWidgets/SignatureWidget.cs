using System.Windows.Controls;
using System.Windows.Input;
using Synotec.Mobile;
using Synotec.Win.UI.Controls;
using Synotec.Mobile.Presenters.FormWidgets;

namespace Synotec.Win.Pages.FormWidgets
{
    public class SignatureWidget : FormWidgetBase
    {
        private DrawCanvas _signatureCanvas;
        private ScrollViewer _host;
        /// <summary>
        /// The only constructor takes a host, so FormWidgetHost's parameterless reflective creation
        /// cannot build this class.
        /// </summary>
        public SignatureWidget(ScrollViewer host)
        {
            _host = host;
        }
        public override void ConfigAndAttach(FormVWidget vWidget)
        {

        }
        /// <summary>
        /// Turns CanContentScroll off on the host while a touch is down. OnTouchUp always sets it
        /// back to true, not to its earlier value.
        /// </summary>
        private void OnTouchDown(object sender, TouchEventArgs e)
        {
            _host.CanContentScroll = false;
        }

        private void OnTouchUp(object sender, TouchEventArgs e)
        {
            _host.CanContentScroll = true;
        }

        public override void OnDetach()
        {
           
        }
    }
}
