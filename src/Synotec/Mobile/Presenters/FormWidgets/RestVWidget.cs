using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters.FormWidgets
{
	/// <summary>
	/// Adds no controls; everything it shows comes from FormVWidget.
	/// </summary>
	public class RestVWidget : FormVWidget
	{
    }
}
