using System;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Data;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile.UI;
using Synotec.Mobile;

namespace Synotec.Mobile.Presenters.FormWidgets
{
    /// <summary>
    /// Presents a date picker and a time picker whose combined value is kept at or above
    /// MinimumDate. Minutes can be rounded up to a step.
    /// </summary>
    public class DateTimeWidgetPR : FormWidgetPresenter<DateTimeVWidget>
    {
        /// <summary>
        /// Used as a modulus when minutes are rounded; 1 (every minute) rounds none.
        /// </summary>
        public int MinuteInterval { get; set; } = 1;

        protected override void InitialiseView()
        {
            base.InitialiseView();
            View.Date = new VDatePicker { DateChanged = HandleDateChanged };
            View.Time = new VTimePicker { TimeChanged = HandleTimeChanged, MinuteInterval = MinuteInterval };
            View.DisplayText = new VLabel();
            AddPickers();
            // The pickers show the stored answer.
            DateTime stored;
            if (Element.AnswerValue != null && DateTime.TryParse(Element.AnswerValue.GetDisplayText(), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out stored))
            {
                View.Date.Selected = stored.Date;
                View.Time.Selected = stored;
                View.DisplayText.Text = Element.AnswerValue.GetDisplayText();
            }
            else
                View.Date.Selected = DateTime.Today; // an unanswered question opens at today
            // Both pickers are disabled while the question is read-only.
            View.Date.Enabled = !IsReadOnly;
            View.Time.Enabled = !IsReadOnly;
        }

        /// <summary>
        /// Date and time; the date-only and time-only widgets show one of them.
        /// </summary>
        protected virtual void AddPickers()
        {
            View.Children.Add(View.Date);
            View.Children.Add(View.Time);
            View.Children.Add(View.DisplayText);
        }

        /// <summary>
        /// The answer goes to the engine, and the label shows it.
        /// </summary>
        protected void ValueChanged()
        {
            SetAnswer();
            View.DisplayText.Text = Answer;
            SaveAnswer();
        }

        /// <summary>
        /// DateTime.MinValue means no lower bound unless a subclass overrides this.
        /// </summary>
        public virtual DateTime MinimumDate { get { return DateTime.MinValue; } }

        public void HandleDateChanged(VDatePicker v)
        {
            // Combines the picked date with the picked time of day, then clamps the result to
            // MinimumDate.
            var val = GetNextAcceptableDateTime(View.Date.Selected.Date.Add(View.Time.Selected.TimeOfDay));

            if (val != View.Date.Selected)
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
            var val = GetNextAcceptableDateTime(View.Date.Selected.Date.Add(View.Time.Selected.TimeOfDay));

            if (val != View.Time.Selected)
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
            if (handleInvalidMinutes)
            {
                // Rounds up to the next step. With a step of 15, minute 7 becomes 15 and minute 53
                // becomes the next hour's minute 0, because AddMinutes carries into the hour (and
                // the day, which the date then follows).
                var remainder = value.Minute % MinuteInterval;
                if (remainder > 0)
                {
                    value = value.AddMinutes(MinuteInterval - remainder);
                }
            }
            View.Date.Selected = value.Date;
            View.Time.Selected = value;
            ValueChanged();
        }

        protected virtual void SetAnswer()
        {
            // ISO 8601, as answers are stored, with the hour on a 24-hour clock.
            Answer = GetSelected().ToString("yyyy-MM-dd'T'HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }

        public override void ClearAnswer()
        {
            //Setting to empty value instead of null, to trigger change to the underlying property
            //without this, the value would show as selected, but not be populated in the model 
            //until provider changed to some other value, resulting in neither the MinimumDate or
            //the Empty date value imposed by the question being active
            View.Date.Selected = MinimumDate.Date;
            base.ClearAnswer();
        }

        //Drop the milliseconds to make it easier to compare
        public DateTime GetSelected()
        {
            // The rebuilt value has Kind Unspecified, whatever kind the picker held.
            DateTime lmp = View.Date.Selected.Date.Add(View.Time.Selected.TimeOfDay);
            return new DateTime(lmp.Year, lmp.Month, lmp.Day, lmp.Hour, lmp.Minute, lmp.Second);
        }

        public override IAnswerData GetAnswer()
        {
            if (Answer == null)
                return null;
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
                // The view is created on the first All or Visibility refresh.
                InitialiseView();
            }

            if (changeFlag == FormElementStateChange.PageValue || changeFlag == FormElementStateChange.Validation)
            {
                View.DisplayText.Text = Element.AnswerValue?.GetDisplayText();
                View.Date.Enabled = !IsReadOnly;
                View.Time.Enabled = !IsReadOnly;
            }
        }
    }
}
