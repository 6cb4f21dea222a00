/*
 * Page holding a tab layout and a separate container layout.
 */
namespace Synotec.Mobile.Presenters
{
	using Synotec.Mobile.UI;

	public class FormVView : VPage
	{
		public VTabLayout PagesTab { get; set; }
		public VLayout Container { get; set; }
	}
}
