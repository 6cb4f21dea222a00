using System.Collections.Generic;
using Synotec.Mobile.UI;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Data;
using TorriTia.Core.Model.Data.Helper;
using TorriTia.Core.Model.Instance;
using TorriTia.Form.Api;

namespace Synotec.Mobile.Presenters.FormWidgets
{
    /// <summary>
    /// One step of a step widget: the button of one of its question's choices.
    /// </summary>
    public class StepView : VButton
    {
        private bool _isCurrent;

        /// <summary>
        /// The choice's place among the question's choices.
        /// </summary>
        public int StepIndex { get; set; }

        public FormEntryPrompt Element { get; set; }

        public SelectChoice Choice { get; set; }

        /// <summary>
        /// The step is the one chosen: it shows in bold.
        /// </summary>
        public bool IsCurrent
        {
            get => _isCurrent;
            set
            {
                _isCurrent = value;
                FontStyle = value ? VFontStyle.Bold : VFontStyle.Normal;
            }
        }

        /// <summary>
        /// The step's choice as the question's answer.
        /// </summary>
        public IAnswerData Answer => new SelectOneData(new Selection(Choice));

        /// <summary>
        /// The step's answer when it is the one chosen, else null.
        /// </summary>
        public IAnswerData GetAnswer() => IsCurrent ? Answer : null;
    }

    /// <summary>
    /// The answers a widget's parts give, by question; a part with no answer (null) adds none.
    /// </summary>
    public class FormAnswerEntries : Dictionary<FormEntryPrompt, IAnswerData>
    {
        public new void Add(FormEntryPrompt element, IAnswerData answer)
        {
            if (answer != null)
                this[element] = answer;
        }
    }

    /// <summary>
    /// A step widget's answer gathered from its steps; as answer data it is the (last) answer
    /// given. (Synotec.Mobile.FormAnswer is a saved entry's answer, not answer data.)
    /// </summary>
    public class StepFormAnswer : IAnswerData
    {
        public FormAnswerEntries Answers { get; } = new FormAnswerEntries();

        private IAnswerData Given
        {
            get
            {
                IAnswerData given = null;
                foreach (var answer in Answers.Values)
                    given = answer;
                return given;
            }
        }

        public object Value
        {
            get => Given?.Value;
            set
            {
                if (Given != null)
                    Given.Value = value;
            }
        }

        public IAnswerData Clone() => Given?.Clone();

        public object UnPack() => Given?.UnPack();

        public string GetDisplayText() => Given?.GetDisplayText();

        public UncastData Uncast() => Given?.Uncast();

        public IAnswerData Cast(UncastData data) => Given?.Cast(data);
    }
}
