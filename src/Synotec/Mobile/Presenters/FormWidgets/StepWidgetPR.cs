using System;
using System.Collections.Generic;
using System.Linq;

using TorriTia.Core.Model;
using TorriTia.Core.Model.Data;

using TorriTia.Core.Model.Data.Helper;
using Synotec.Common;
using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters.FormWidgets
{
    /// <summary>
    /// Presenter for a step widget. Every element's visibility follows whether this widget is the
    /// current step.
    /// </summary>
    public class StepWidgetPR : FormWidgetPresenter<StepVWidget>
    {      
        /// <summary>
        /// The question's choices, one step each.
        /// </summary>
        public List<SelectChoice> Steps
        {
            get
            {
                return (Element.FormElement as QuestionDef)?.Choices ?? new List<SelectChoice>();
            }
        }

        public string SelectedBtnText { get; private set; }
        public int SelectedIndex { get; private set; } = -1;

        protected override void InitialiseView()
        {
            base.InitialiseView();
            View.OptionBtns = new VDynamicLayout<VButton>();
            View.Children.Add(View.OptionBtns);
            var value = Element.AnswerValue?.GetDisplayText();
            SelectedIndex = Steps.FindIndex(c => c.value == value);
            ShowSteps();
        }

        /// <summary>
        /// One button per step; the selected one is bold.
        /// </summary>
        private void ShowSteps()
        {
            View.OptionBtns.Clear();
            for (var i = 0; i < Steps.Count; i++)
            {
                var btn = new VButton { Text = Steps[i].GetDisplayText(), Index = i, Tapped = BtnTapped };
                btn.FontStyle = i == SelectedIndex ? VFontStyle.Bold : VFontStyle.Normal;
                btn.Enabled = !IsReadOnly;
                View.OptionBtns.Add(btn);
            }
            View.OptionBtns.OnChildrenChanged();
        }

        private void HideAllSteps()
        {
            SelectedIndex = -1;
            SelectedBtnText = null;
            ShowSteps();
        }

        public virtual void BtnTapped(VVisualElement ele)
        {
            if (IsReadOnly)
                return;
            SelectedIndex = ((VControl)ele).Index;
            SelectedBtnText = Steps[SelectedIndex].GetDisplayText();

            FollowSkipLogic();

            ShowSteps();
        }

        /// <summary>
        /// The step chosen is the answer; the engine's relevance rules decide what follows.
        /// </summary>
        private void FollowSkipLogic()
        {
            SaveAnswer();
        }

        public override void ClearAnswer()
        {
            // Hides the step choice and clears the stored answer.
            HideAllSteps();
            base.ClearAnswer();
        }

        public override IAnswerData GetAnswer()
        {
            if (SelectedIndex < 0)
                return null;
            return new SelectOneData(new Selection(Steps[SelectedIndex]));
        }

        public override void RefreshWidget(FormElementStateChange changeFlag)
        {
            if (changeFlag == FormElementStateChange.PageValue)
            {
                var value = Element.AnswerValue?.GetDisplayText();
                SelectedIndex = Steps.FindIndex(c => c.value == value);
                ShowSteps();
            }
        }
    }
}
