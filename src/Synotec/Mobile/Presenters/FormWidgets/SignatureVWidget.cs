/*
 * Gives BinaryVWidget one drawing canvas as a settable component, and no behavior.
 */
using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters.FormWidgets
{
	public class SignatureVWidget : BinaryVWidget
	{
        #region Components
        public VDrawCanvas SignatureCanvas { get; set; }
        #endregion
    }
}
