/*
 * Adds access to the view widget, the FormEntryPrompt model and the answer to IQuestionWidget and
 * IWidgetPresenter. Its refresh takes a FormElementStateChange.
 */
using TorriTia.Core.Model;
using TorriTia.Core.Model.Data;
using TorriTia.Form.Api;
using TorriTia.Formmanager.View;

using Synotec.Mobile.Presenters.Widgets;

namespace Synotec.Mobile.Presenters.FormWidgets
{
    public interface IFormWidgetPresenter : IQuestionWidget, IWidgetPresenter
    {
        FormVWidget GetVWidget();

        FormEntryPrompt Model { get; }

        IAnswerData GetAnswer();

        void RefreshWidget(FormElementStateChange changeFlag);
    }
}
