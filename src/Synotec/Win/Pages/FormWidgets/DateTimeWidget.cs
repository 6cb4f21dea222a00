/*
 * Shows a date-time V-widget as a date selector, a touch time picker or both. Each picker is added
 * only when the presenter put the matching V-element among the widget's children, and each native
 * picker is attached to its V-element. A text block for the display text follows them.
 */
using System.Windows;
using System.Windows.Controls;
using Synotec.Mobile;
using Synotec.Mobile.Presenters.FormWidgets;
using Synotec.Win.UI.Controls;

namespace Synotec.Win.Pages.FormWidgets
{
    public class DateTimeWidget : FormWidgetBase
    {
        public override void ConfigAndAttach(FormVWidget vWidget)
        {
            base.ConfigAndAttach(vWidget);
            var dateTime = (DateTimeVWidget)vWidget;
            // The presenter adds the pickers it uses (date, time or both) to the widget.
            if (dateTime.Children.Contains(dateTime.Date))
            {
                var date = new DateSelectControl { Name = "DatePickerView", MinWidth = 160, Margin = new Thickness(0, 0, 10, 0) };
                AddToHorizontalLayout(date);
                dateTime.Date.Attach(date);
            }
            if (dateTime.Children.Contains(dateTime.Time))
            {
                var time = new TouchTimePicker { MinWidth = 120 };
                AddToHorizontalLayout(time);
                dateTime.Time.Attach(time);
            }
            // The display text block is added in every case, even when neither picker is, and sits
            // after them with a 10-unit gap on its left.
            var display = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(10, 0, 0, 0) };
            AddToHorizontalLayout(display);
            dateTime.DisplayText.Attach(display);
        }
        private void SetFocus(Control widget, bool toEnd)
        {
            if (widget != null)
            {
                widget.Focus();
               
            }
        }
        public DateTimeWidget()
        {
            
		}
      
    }
}
