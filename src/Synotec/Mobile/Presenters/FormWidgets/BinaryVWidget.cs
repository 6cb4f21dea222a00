using Synotec.Mobile.Models.Forms;
using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters.FormWidgets
{
	/// <summary>
	/// Base for fields whose value can be removed; subclasses share its clear button.
	/// </summary>
	public class BinaryVWidget : FormVWidget
	{
		private VButton clearBtn;

		public VButton ClearBtn { get => clearBtn; set => clearBtn = value; }

		public BinaryVWidget() : base()
		{
		}
	}
}
