/*
 * Signature pad for a form: a drawing canvas whose strokes are saved as an image file and handed
 * to the signature presenter as the answer, plus a clear button. It is the one widget the host
 * builds with its scroll viewer. While a finger is down on the canvas, the viewer's
 * CanContentScroll is false; it goes back to true when the finger lifts.
 */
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
        public SignatureWidget(ScrollViewer host)
        {
            _host = host;
        }
        public override void ConfigAndAttach(FormVWidget vWidget)
        {
            base.ConfigAndAttach(vWidget);
            var signature = (SignatureVWidget)vWidget;
            _signatureCanvas = new DrawCanvas { Height = 200, MinWidth = 320, HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch };
            _signatureCanvas.TouchDown += OnTouchDown;
            _signatureCanvas.TouchUp += OnTouchUp;
            // Each finished stroke saves the signature, which becomes the answer.
            _signatureCanvas.DrawCompleted += (s, e) => SaveSignature(signature);
            // A left mouse release also saves. SaveSignature returns early until the canvas
            // reports DrawOccurred, or when the presenter is not a SignatureWidgetPR.
            _signatureCanvas.MouseLeftButtonUp += (s, e) => SaveSignature(signature);
            AddToHorizontalLayout(_signatureCanvas);
            signature.SignatureCanvas.Attach(_signatureCanvas);
            AddButton(signature.ClearBtn);
        }
        private void OnTouchDown(object sender, TouchEventArgs e)
        {
            _host.CanContentScroll = false;
        }

        private void OnTouchUp(object sender, TouchEventArgs e)
        {
            _host.CanContentScroll = true;
        }

        /// <summary>
        /// Saves what is drawn to the presenter's signature file and hands it to the presenter.
        /// </summary>
        private void SaveSignature(SignatureVWidget signature)
        {
            var presenter = signature.Presenter as SignatureWidgetPR;
            if (presenter == null || !_signatureCanvas.DrawOccurred)
                return;
            // The image goes to SignatureSavePath, and that same path is then handed to
            // SetBinaryData; in this order the file is written before the presenter is given it.
            _signatureCanvas.SaveImage(presenter.SignatureSavePath);
            presenter.SetBinaryData(presenter.SignatureSavePath);
        }

        public override void OnDetach()
        {
            if (_signatureCanvas == null)
                return;
            _signatureCanvas.TouchDown -= OnTouchDown;
            _signatureCanvas.TouchUp -= OnTouchUp;
        }
    }
}
