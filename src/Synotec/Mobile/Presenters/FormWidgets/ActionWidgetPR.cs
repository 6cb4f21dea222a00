using Synotec.Mobile.UI;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Data;
using System;
using System.Collections.Generic;
using System.Linq;
namespace Synotec.Mobile.Presenters.FormWidgets
{
    /// <summary>
    /// Presenter for a field whose answer is a form event raised by tapping a button.
    /// </summary>
    public class ActionWidgetPR : FormWidgetPresenter<ActionVWidget>, IGetsExternalData
    {
        protected override void InitialiseView()
        {

            base.InitialiseView();

            // One button per event; the result label shows the event last raised.
            _v.Buttons = new VDynamicLayout<VButton>();
            var evts = EventSet;
            for (var i = 0; i < evts.Count; i++)
            {
                var btn = new VButton { Text = ButtonText(i), Index = i, Tapped = ButtonTapped };
                btn.Visible = ButtonVisible(i);
                btn.Enabled = !IsReadOnly;
                _v.Buttons.Add(btn);
            }
            _v.Result = new VLabel { TextFn = ResultText };
            _v.Result.Visible = ResultVisible(_v.Result);
            VStack.Children.Add(_v.Buttons);
            VStack.Children.Add(_v.Result);
        }

        /// <summary>
        /// The events the action offers: the question's choices, or one event named by the
        /// question itself.
        /// </summary>
        public List<string> EventSet
        {
            get
            {
                var choices = (Element.FormElement as QuestionDef)?.Choices;
                return choices != null && choices.Count > 0 ? choices.Select(c => c.GetDisplayText()).ToList() : new List<string> { Element.QuestionText };
            }
        }

        /// <summary>
        /// The events raised so far (all are offered while none is).
        /// </summary>
        public List<int> PopulatedEvents { get; } = new List<int>();

        #region IGetsExternalData
        /// <summary>
        /// The setter ignores writes, so this widget always reports that it is waiting and always
        /// triggers.
        /// </summary>
        public bool IsWaitingForData { get => true; set { } }
        public string ResultValue { get => null; }
        public bool AlwaysTrigger { get => true; }
        #endregion

        protected override bool DisplaySmall { get => true; }

        protected bool ResultVisible(VVisualElement v)
        {
            return true;
        }

        public string ButtonText(int position)
        {
            var evts = EventSet;
            return evts[position];
        }

        public bool ButtonVisible(int position)
        {
            var evts = EventSet;
            // Positions at or beyond the event count are hidden. When no events are populated,
            // every defined position shows.
            if (evts.Count <= position)
                return false;
            else
                return PopulatedEvents.Count == 0 || PopulatedEvents.Contains(position);
        }

        public void ButtonTapped(VVisualElement v)
        {
            // The tapped button's index is the event position; the event becomes the answer.
            var idx = ((VControl)v).Index;
            if (IsReadOnly)
                return;
            if (!PopulatedEvents.Contains(idx))
                PopulatedEvents.Add(idx);
            Answer = ButtonText(idx);
            SaveAnswer();
            _v.Result.Text = ResultText(_v.Result);

        }


        void HandleExternalResult(string result)
        {
            
        }

        public override void ClearAnswer()
        {
            PopulatedEvents.Clear();
            base.ClearAnswer();
        }
        public override IAnswerData GetAnswer()
        {
            return Answer == null ? null : new StringData(Answer);
        }

        private string ResultText(VLabel a)
        {
            return Answer ?? Element.AnswerValue?.GetDisplayText();
        }

        private bool ResultControlVisible(VControl a)
        {
            return true;
        }

    }
}
