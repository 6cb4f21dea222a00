/*
 * Gives BinaryVWidget two buttons and a result label as settable components, and no behavior.
 */
using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters.FormWidgets
{
	public class NFCVWidget : BinaryVWidget
	{
        #region Components
        public VButton ReadTagBtn { get; set; }
        public VButton WriteTagBtn { get; set; }
        public VLabel Result { get; set; }
        #endregion
    }
}
