using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters.FormWidgets
{
	/// <summary>
	/// Options sit in a dynamic layout, so the number of buttons can vary.
	/// </summary>
	public class StepVWidget : FormVWidget
	{
        #region Components

        public VDynamicLayout<VButton> OptionBtns { get; set; }

        #endregion

        private System.Collections.Generic.List<StepView> _stepViews;

        /// <summary>
        /// The question the widget shows.
        /// </summary>
        public TorriTia.Form.Api.FormEntryPrompt Element { get => Presenter?.Model; }

        /// <summary>
        /// One step view per choice of the question, made (in OptionBtns) when first asked for; a
        /// tap goes to the presenter, and read-only steps take none.
        /// </summary>
        public System.Collections.Generic.List<StepView> StepViews
        {
            get
            {
                if (_stepViews != null)
                    return _stepViews;
                _stepViews = new System.Collections.Generic.List<StepView>();
                if (OptionBtns == null)
                {
                    OptionBtns = new VDynamicLayout<VButton>();
                    Children.Add(OptionBtns);
                }
                var choices = (Element?.FormElement as TorriTia.Core.Model.QuestionDef)?.Choices;
                for (var i = 0; choices != null && i < choices.Count; i++)
                {
                    var step = new StepView { StepIndex = i, Element = Element, Choice = choices[i], Text = choices[i].GetDisplayText(), Index = i, Enabled = !ReadOnly };
                    step.Tapped = e => (Presenter as StepWidgetPR)?.BtnTapped(e);
                    _stepViews.Add(step);
                    OptionBtns.Add(step);
                }
                OptionBtns.OnChildrenChanged();
                return _stepViews;
            }
        }

        /// <summary>
        /// The step of the question's answer (-1 when it has none).
        /// </summary>
        public int StepIndex
        {
            get
            {
                var value = (Element?.AnswerValue?.Value as TorriTia.Core.Model.Data.Helper.Selection)?.GetValue();
                return StepViews.FindIndex(s => s.Choice.value == value);
            }
        }

        /// <summary>
        /// The widget is the step shown: it is visible.
        /// </summary>
        public bool IsCurrentStep { get => Visible; }

        /// <summary>
        /// The answer of the step tapped (null when none was).
        /// </summary>
        public TorriTia.Core.Model.Data.IAnswerData GetAnswerFromSelected(StepView step) => step?.Answer;
    }
}
