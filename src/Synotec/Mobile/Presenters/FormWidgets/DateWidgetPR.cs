/*
 * Narrows the date-time widget to a date. Only the date picker and display label are added, and
 * the answer string is the selected date formatted yyyy-MM-dd in invariant culture. GetAnswer
 * wraps it as date answer data, or returns null while unanswered.
 */
using TorriTia.Core.Model.Data;
using Synotec.Common;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile.UI;
using Synotec.Mobile;
using Synotec.Mobile.Logging;

namespace Synotec.Mobile.Presenters.FormWidgets
{
    /// <summary>
    /// Date-only variant of the date-time widget. The answer is the date (year-month-day) and the
    /// time part is dropped.
    /// </summary>
    public class DateWidgetPR : DateTimeWidgetPR
    {
        protected override void InitialiseView()
        {
            base.InitialiseView();
            Logging.Logging.Instance.LogActivity(ActivityType.WidgetLoaded, Question.Reference);
        }

        /// <summary>
        /// The base still creates a time picker and GetSelected still adds its time of day, but the
        /// date-only format drops it.
        /// </summary>
        protected override void AddPickers()
        {
            View.Children.Add(View.Date);
            View.Children.Add(View.DisplayText);
        }

        protected override void SetAnswer()
        {
            Answer = GetSelected().ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
        }

        public override IAnswerData GetAnswer()
        {
            if (Answer == null)
                return null;
            return new DateAnswerData
            {
                ColumnIndex = getColumnIndex(),
                Element = Question,
                Mod = InteractColumn,
                Value = Answer
            };
        }
    }
}
