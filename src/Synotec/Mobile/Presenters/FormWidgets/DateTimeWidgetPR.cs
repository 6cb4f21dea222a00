using System;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Data;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile.UI;
using Synotec.Mobile;
using Synotec.Mobile.Logging;
using Synotec.Mobile.Properties;

namespace Synotec.Mobile.Presenters.FormWidgets
{
    /// <summary>
    /// Presents a date picker and a time picker whose combined value is kept at or above
    /// MinimumDate. Minutes can be rounded up to a step.
    /// </summary>
    public class DateTimeWidgetPR : FormWidgetPresenter<DateTimeVWidget>
    {
        /// <summary>
        /// Used as a modulus when minutes are rounded, so it must be positive on those paths. Zero
        /// throws DivideByZeroException.
        /// </summary>
        public int MinuteInterval { get; set; }

        protected override void InitialiseView()
        {
            base.InitialiseView();
            // Both pickers are disabled whenever the question has scan elements.
            View.DateControl.IsEnabled = NumOfScanElements() == 0;
            View.TimeControl.IsEnabled = NumOfScanElements() == 0;
        }

        /// <summary>
        /// DateTime.MinValue means no lower bound unless a subclass overrides this.
        /// </summary>
        public virtual DateTime MinimumDate { get { return DateTime.MinValue; } }

        public void HandleDateChanged(VDatePicker v)
        {
            // Combines the picked date with the picked time of day, then clamps the result to
            // MinimumDate.
            var val = GetNextAcceptableDateTime(View.DateControl.SelectedDate.Date.Add(View.TimeControl.SelectedTime.TimeOfDay));

            if (val != View.DateControl.SelectedDate)
            {
                SetSelectedDateTime(val);
            }
            else
            {
                ValueChanged();
            }
        }

        public void HandleTimeChanged(VTimePicker v)
        {
            // Unlike a date change, a write-back from a time change also rounds the minutes up.
            var val = GetNextAcceptableDateTime(View.DateControl.SelectedDate.Date.Add(View.TimeControl.SelectedTime.TimeOfDay));

            if (val != View.TimeControl.SelectedTime)
            {
                SetSelectedDateTime(val, true);
            }
            else
            {
                ValueChanged();
            }
        }

        /// <summary>
        /// Raises values below MinimumDate to MinimumDate and returns all other values unchanged.
        /// </summary>
        protected DateTime GetNextAcceptableDateTime(DateTime value)
        {
            var nextAcceptableDate = value;
            if (value < MinimumDate)
            {
                nextAcceptableDate = MinimumDate;
            }
            return nextAcceptableDate;
        }

        protected void SetSelectedDateTime(DateTime value, bool handleInvalidMinutes = false)
        {
            View.DateControl.SelectedDate = value.Date;
            if (handleInvalidMinutes)
            {
                // Rounds up to the next step. With a step of 15, minute 7 becomes 15 and minute 53
                // becomes the next hour's minute 0, because AddMinutes carries into the hour.
                var remainder = value.Minute % MinuteInterval;
                if (remainder > 0)
                {
                    value = value.AddMinutes(MinuteInterval - remainder);
                }
            }
            View.TimeControl.SelectedTime = value;
            ValueChanged();
        }

        protected virtual void SetAnswer()
        {
            // Fourteen digits, with the hour on a 24-hour clock.
            Answer = GetSelected().ToString("yyyyMMddHHmmss");
        }

        public override void ClearAnswer()
        {
            //Setting to empty value instead of null, to trigger change to the underlying property
            //without this, the value would show as selected, but not be populated in the model 
            //until provider changed to some other value, resulting in neither the MinimumDate or
            //the Empty date value imposed by the question being active
            View.DateControl.SelectedDate = MinimumDate.Date;
        }

        //Drop the milliseconds to make it easier to compare
        public DateTime GetSelected()
        {
            // The rebuilt value has Kind Unspecified, whatever kind the picker held.
            DateTime lmp = View.DateControl.SelectedDate.Date.Add(View.TimeControl.SelectedTime.TimeOfDay);
            return new DateTime(lmp.Year, lmp.Month, lmp.Day, lmp.Hour, lmp.Minute, lmp.Second);
        }

        public override IAnswerData GetAnswer()
        {
            return new DateTimeAnswerData
            {
                ColumnIndex = getColumnIndex(),
                Element = Question,
                Mod = InteractColumn,
                Value = Answer
            };
        }

        public override void RefreshWidget(FormElementStateChange changeFlag)
        {
            if ((changeFlag == FormElementStateChange.All || changeFlag == FormElementStateChange.Visibility)
                && View == null)
            {
                // The view is created on the first All or Visibility refresh. It must be created,
                // then initialised, before InitialiseView touches its controls.
                View = ViewFactory.CreateFormWidget(Interaction);
                View.Initialise();
                InitialiseView();
            }

            if (changeFlag == FormElementStateChange.PageValue || changeFlag == FormElementStateChange.Validation)
            {
                SetUIAfterValueChange(View);
                // Unlike InitialiseView, this also disables the pickers when the question is
                // read-only.
                View.DateControl.IsEnabled = NumOfScanElements() == 0 && !IsReadOnly;
                View.TimeControl.IsEnabled = NumOfScanElements() == 0 && !IsReadOnly;
            }
        }
    }
}
