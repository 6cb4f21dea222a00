/*
 * Presents a step widget whose step views all show or hide together with the widget's current-step
 * state, with the chosen step marked current. A tap stores the tapped step's answer, reruns form
 * logic for this element, then moves the selection to that step.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TorriTia.Core.Model;
using TorriTia.Core.Model.Data;

using Synotec.Common;
using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters.FormWidgets
{
    public class StepWidgetPR : FormWidgetPresenter<StepVWidget>
    {      
        public bool IsCurrentStep
        {
            get
            {
                return View.IsCurrentStep;
            }
        }

        public string SelectedBtnText { get; private set; }
        public int SelectedIndex { get; private set; }  

        /// <summary>
        /// The step chosen (-1: none): the step views show while the widget is the current step,
        /// the chosen one in bold.
        /// </summary>
        public int CurrentStep
        {
            get { return SelectedIndex; }
            set
            {
                SelectedIndex = value;
                // Each view's visibility is refreshed on every change; if no StepIndex equals the
                // value, no view is current and SelectedBtnText keeps its earlier text.
                foreach (var v in View.StepViews)
                {
                    v.IsVisible = IsVisible(v);
                    v.IsCurrent = v.StepIndex == value;
                    if (v.IsCurrent)
                        SelectedBtnText = v.Text;
                }
            }
        }
        
        protected override void InitialiseView()
        {
            base.InitialiseView();
            // All step views are hidden first; CurrentStep shows them again, the chosen step in
            // bold.
            HideAllSteps();
            CurrentStep = View.StepIndex;
        }    

        private void HideAllSteps()
        {
            foreach (var v in View.StepViews)
            {
                v.IsVisible = false;
            }
        }

        /// <summary>
        /// The view passed in is not consulted: every step view shows exactly when the widget is
        /// the current step.
        /// </summary>
        protected new bool IsVisible(VVisualElement v) { 
            return View.IsCurrentStep;
        }
        
        public virtual void BtnTapped(VVisualElement ele)
        {
            // The tapped element is matched against the step views with Equals.
            var v = View.StepViews.FirstOrDefault(x => x.Equals(ele));

            // The answer is stored and logic rerun before CurrentStep moves the selection.
            FollowSkipLogic(v);
            
            CurrentStep = v.StepIndex;
        }

        private void FollowSkipLogic(StepView ele)
        {
            var answer = View.GetAnswerFromSelected(ele);

            if (answer != null)
            {
                SetValue(answer);
                // A null answer from the view leaves the stored value and form logic untouched.
                UpdateLogic(new HashSet<Int32> { View.Element.Index });
            }
        }

        public override void ClearAnswer()
        {
            // Only hides the step views; SelectedIndex and SelectedBtnText keep their values.
            HideAllSteps();
        }

        public override IAnswerData GetAnswer()
        {
            var ans = new StepFormAnswer();
            // One entry per step view, keyed by that view's element.
            foreach (var v in View.StepViews) {
                ans.Answers.Add(v.Element, v.GetAnswer());
            }

            return ans as IAnswerData;            
        }

        public override void RefreshWidget(FormElementStateChange changeFlag)
        {
        }
    }
}
