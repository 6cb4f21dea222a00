using System.Windows;
using System.Windows.Controls;
using Synotec.Mobile;
using Synotec.Mobile.Data.Models;
using Synotec.Mobile.Presenters.FormWidgets;

namespace Synotec.Win.Pages.FormWidgets
{
    public class DateTimeWidget : FormWidgetBase
    {
        public override void ConfigAndAttach(FormVWidget vWidget)
        {
            
        }
        /// <summary>
        /// A null control is ignored, so callers need not check before calling.
        /// </summary>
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
