using System;
using TorriTia.Core.Model.Data;
using Synotec.Common;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile.UI;
using Synotec.Mobile;
using Synotec.Mobile.Logging;

namespace Synotec.Mobile.Presenters.FormWidgets
{
    /// <summary>
    /// Time-only variant. The answer is the time (hours:minutes:seconds) and the date is
    /// dropped.
    /// </summary>
    public class TimeWidgetPR : DateTimeWidgetPR
    {
        protected override void InitialiseView()
        {
            base.InitialiseView();
            Logging.Logging.Instance.LogActivity(ActivityType.WidgetLoaded, Question.Reference);
        }

        protected override void AddPickers()
        {
            View.Children.Add(View.Time);
            View.Children.Add(View.DisplayText);
        }

        /// <summary>
        /// Rounds the minutes like SetSelectedDateTime but leaves the date picker untouched.
        /// MinuteInterval must be positive when rounding.
        /// </summary>
        protected void SetSelectedTime(DateTime value, bool handleInvalidMinutes = false)
        {
            if (handleInvalidMinutes)
            {
                var remainder = value.Minute % MinuteInterval;

                if (remainder > 0)
                {
                    value = value.AddMinutes(MinuteInterval - remainder);
                }
            }

            View.Time.Selected = value;
        }

        protected override void SetAnswer()
        {
            Answer = GetSelected().ToString("HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }

        public override IAnswerData GetAnswer()
        {
            if (Answer == null)
                return null;
            return new TimeAnswerData
            {
                ColumnIndex = getColumnIndex(),
                Element = Question,
                Mod = InteractColumn,
                Value = Answer
            };
        }

        public override void ClearAnswer()
        {
            //Setting to empty value instead of null, to trigger change to the underlying property
            //without this, the value would show as selected, but not be populated in the model 
            //until provider changed to some other value, resulting in neither the MinimumDate or
            //the Empty date value imposed by the question being active
            View.Time.Selected = MinimumDate;
            Answer = null;
            Parent.Answer(Element.FormIndex, null);
        }
    }
}
