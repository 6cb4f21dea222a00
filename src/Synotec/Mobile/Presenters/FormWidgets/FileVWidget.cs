/*
 * Adds choose and view buttons to BinaryVWidget, which reads the stored file's name and paths from
 * its presenter.
 */
using Synotec.Mobile.UI;
using Synotec.Mobile.Utils;
using Xamarin.Forms;

namespace Synotec.Mobile.Presenters.FormWidgets
{
	public class FileVWidget : BinaryVWidget
	{
		private VButton chooseBtn;
		private VButton viewBtn;

		public VButton ChooseBtn { get => chooseBtn; set => chooseBtn = value; }
		public VButton ViewBtn { get => viewBtn; set => viewBtn = value; }

		public FileVWidget() : base()
		{
		}
	}
}
