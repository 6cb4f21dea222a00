/*
 * Adds no members: it works wholly as the StringVWidget it extends.
 */
namespace Synotec.Mobile.Presenters.FormWidgets
{
	public class DecimalVWidget : StringVWidget
	{
    }
}
