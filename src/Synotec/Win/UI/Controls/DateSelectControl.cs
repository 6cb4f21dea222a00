using System;
using System.Windows;
using System.Windows.Controls;

namespace Synotec.Win.UI.Controls
{
    public class DateAcceptedEventArgs : EventArgs
    {
        public DateTime? NewDate { get; set; }
    }

    /// <summary>
    /// Date selector behind VDatePicker: a calendar opened at InitialDate, and an accept button
    /// that reports the picked date (null when none is picked) through DateAccepted.
    /// </summary>
    public class DateSelectControl : ContentControl
    {
        /// <summary>
        /// A plain delegate, so its owner can drop every handler at once by setting it to null.
        /// </summary>
        public EventHandler<DateAcceptedEventArgs> DateAccepted;

        private Calendar PART_Calendar;
        private Button PART_Accept;
        private DateTime? initialDate;

        static DateSelectControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DateSelectControl), new FrameworkPropertyMetadata(typeof(DateSelectControl)));
        }

        public DateTime? InitialDate
        {
            get { return initialDate; }
            set
            {
                initialDate = value;
                ShowInitialDate();
            }
        }

        public override void OnApplyTemplate()
        {
            if (PART_Accept != null)
            {
                PART_Accept.Click -= PART_Accept_Click;
            }

            base.OnApplyTemplate();

            PART_Calendar = GetTemplateChild("PART_Calendar") as Calendar;
            PART_Accept = GetTemplateChild("PART_Accept") as Button;

            if (PART_Accept != null)
            {
                PART_Accept.Click += PART_Accept_Click;
            }

            ShowInitialDate();
        }

        private void ShowInitialDate()
        {
            if (PART_Calendar == null) return;
            PART_Calendar.SelectedDate = initialDate;
            PART_Calendar.DisplayDate = initialDate ?? DateTime.Today;
        }

        private void PART_Accept_Click(object sender, RoutedEventArgs e)
        {
            var handler = DateAccepted;
            if (handler != null)
            {
                handler(this, new DateAcceptedEventArgs { NewDate = PART_Calendar != null ? PART_Calendar.SelectedDate : initialDate });
            }
        }
    }
}
