using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters.FormWidgets
{
	/// <summary>
	/// Options sit in a dynamic layout, so the number of buttons can vary.
	/// </summary>
	public class StepVWidget : FormVWidget
	{
        #region Components

        public VDynamicLayout<VButton> OptionBtns { get; set; }

        #endregion
    }
}
