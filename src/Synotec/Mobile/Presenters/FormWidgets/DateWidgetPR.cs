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
    /// Date-only variant of the date-time widget. The answer is eight digits (year, month, day) and
    /// the time part is dropped.
    /// </summary>
    public class DateWidgetPR : DateTimeWidgetPR
    {
        protected override void InitialiseView()
        {
            base.InitialiseView();
            LogActivity(ActivityType.WidgetLoaded, widgetId);
        }

        protected override void SetAnswer()
        {
            // Uses the same second-precision value as the base class but formats only the date.
            Answer = GetSelected().ToString("yyyyMMdd");
        }

        public override IAnswerData GetAnswer()
        {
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
