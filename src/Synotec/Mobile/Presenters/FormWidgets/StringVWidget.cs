using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters.FormWidgets
{
	/// <summary>
	/// Base for the integer and decimal fields, which add nothing to this text box.
	/// </summary>
	public class StringVWidget : FormVWidget
	{
        #region Components
        public VTextBox Answer { get; set; }
        #endregion
    }
}
