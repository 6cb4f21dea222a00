/*
 * Holds a date picker, a time picker and a label for the shown text; the widget keeps only these
 * references, which are assigned from outside.
 */
using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters.FormWidgets
{
	public class DateTimeVWidget : FormVWidget
	{
		private VDatePicker date;
		private VTimePicker time;
		private VLabel displayText;

		public VDatePicker Date { get => date; set => date = value; }
		public VTimePicker Time { get => time; set => time = value; }
		public VLabel DisplayText { get => displayText; set => displayText = value; }

		public DateTimeVWidget() : base()
		{
		}
	}
}
