using System;
using TorriTia.Core.Model.Data;
using Synotec.Common;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile.UI;
using Synotec.Mobile;
using Synotec.Mobile.Logging;
using Synotec.Mobile.Properties;

namespace Synotec.Mobile.Presenters.FormWidgets
{
    /// <summary>
    /// Time-only variant. The answer is six digits (hours, minutes, seconds) and the date is
    /// dropped.
    /// </summary>
    public class TimeWidgetPR : DateTimeWidgetPR
    {
        protected override void InitialiseView()
        {
            base.InitialiseView();
            LogActivity(ActivityType.WidgetLoaded, widgetId);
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

            View.TimeControl.SelectedTime = value;
        }

        protected override void SetAnswer()
        {
            Answer = GetSelected().ToString("HHmmss");
        }

        public override IAnswerData GetAnswer()
        {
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
            View.TimeControl.SelectedTime = MinimumDate;
        }
    }
}
