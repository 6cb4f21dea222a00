/*
 * Holds an action question's controls: a dynamic row of buttons and a result label, each assigned
 * from outside through plain properties.
 */
using Synotec.Mobile.Utils;
using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters.FormWidgets
{
	public class ActionVWidget : FormVWidget
	{
		private VDynamicLayout<VButton> buttons;
		private VLabel result;
		/// <summary>
		/// True until set otherwise, so a new widget starts with flexing columns.
		/// </summary>
		private bool flexColumns = true;

		public VDynamicLayout<VButton> Buttons { get => buttons; set => buttons = value; }
		public VLabel Result { get => result; set => result = value; }
		public bool FlexColumns { get => flexColumns; set => flexColumns = value; }

		public ActionVWidget() : base()
		{

		}
	}
}
