using System;
using System.Collections.Generic;
using System.Globalization;

using Synotec.Mobile.UI;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Data;
using Synotec.Common;

namespace Synotec.Mobile.Presenters.FormWidgets
{
    /// <summary>
    /// Presenter for a text question. It turns typed text into an integer, decimal or text answer
    /// by data type, and greys its label when read-only.
    /// </summary>
    public class StringWidgetPR : FormWidgetPresenter<StringVWidget>
    {
        private VLabel displayLabel;
        private VTextBox displayText;
        private VLabel errorMessages;
        private bool hasAnswer = false;
        private bool editing = false;
        private VLabel QuestionLabel;
        
        protected override void InitialiseView()
        {
            // Integer and decimal questions get their own V-widget, so the native widget that
            // shows them filters the keys typed.
            if (_v == null)
                View = Element.DataType == Constants.DATATYPE_INTEGER || Element.DataType == Constants.DATATYPE_LONG ? new IntegerVWidget()
                    : Element.DataType == Constants.DATATYPE_DECIMAL || Element.DataType == Constants.DATATYPE_DOUBLE ? new DecimalVWidget()
                    : new StringVWidget();
            base.InitialiseView();
            displayLabel = View.TitleText;

            if (displayLabel != null)
            {
                displayLabel.Text = Element.QuestionText;
            }
            errorMessages = View.HelpText;
            errorMessages.Visible = false;
            displayText = View.Answer = new VTextBox();
            View.Children.Add(displayText);
            this.QuestionLabel = displayLabel;

            if (displayText != null)
            {
                // The text box is seeded from the stored answer.
                displayText.Text = Element.AnswerValue == null ? "" : Element.AnswerValue.GetDisplayText();
                // Recorded once here; OnEditStarted uses it to decide whether to drop the
                // placeholder.
                hasAnswer = Element.AnswerValue != null;

                displayText.InputFormat = GetInputFormat();
                displayText.Lines = GetLines();
                displayText.Placeholder = GetAnswerHint();
                displayText.Enabled = !IsReadOnly;
                displayText.EditStarted = OnEditStarted;
                displayText.EditEnded = OnEditEnded;
            }
        }

        #region Form Logic Core

        protected virtual string GetAnswerHint()
        {
            var hint = "";

            // The question's constraint message tells what an answer must be.
            if (String.IsNullOrWhiteSpace(hint))
            {
                hint = (Element.ConstraintText ?? "").Trim();
            }

            // Numbers get the hint for their kind when the question has none.
            if (hint == "" && AppStrings.Current != null)
            {
                if (View is IntegerVWidget)
                    hint = AppStrings.Current.IntegerHint;
                else if (View is DecimalVWidget)
                    hint = AppStrings.Current.DecimalHint;
            }

            return hint;
        }

        /// <summary>
        /// The appearance names the kind of text: an email, a phone number or a web address;
        /// every other text gets None.
        /// </summary>
        protected VInputFormat GetInputFormat()
        {
            var format = VInputFormat.None;

            switch (Appearance)
            {
                case "email":
                    format = VInputFormat.EmailAddress;
                    break;
                case "phone":
                    format = VInputFormat.LocalPhone;
                    break;
                case "intlphone":
                    format = VInputFormat.InternationalPhone;
                    break;
                case "url":
                    format = VInputFormat.WebAddress;
                    break;
                default:
                    break;
            }

            return format;
        }

        /// <summary>
        /// Text and barcode answers get 4 lines; every other type gets 0.
        /// </summary>
        protected int GetLines()
        {
            var lines = 0;

            switch (Element.DataType)
            {
                case Constants.DATATYPE_TEXT:
                case Constants.DATATYPE_BARCODE:
                    lines = 4;
                    break;
                default:
                    break;
            }

            return lines;
        }
        #endregion

        public override void ClearAnswer()
        {
            displayText.Text = "";
            base.ClearAnswer();
        }

        /// <summary>
        /// The typed text as the question's type of answer; empty text is no answer. A number
        /// that does not parse goes to the engine as text, so its constraint reports it.
        /// </summary>
        public override IAnswerData GetAnswer()
        {
            var text = displayText.Text;
            if (string.IsNullOrEmpty(text))
                return null;
            switch (Element.DataType)
            {
                case Constants.DATATYPE_INTEGER:
                case Constants.DATATYPE_LONG:
                    long answeri;
                    if (long.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out answeri))
                        return new IntegerData(answeri);
                    break;
                case Constants.DATATYPE_DECIMAL:
                case Constants.DATATYPE_DOUBLE:
                    double answerd;
                    // Every "." becomes the user culture's decimal separator before parsing.
                    if (double.TryParse(text.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator), NumberStyles.Number, CultureInfo.CurrentCulture, out answerd))
                        return new DecimalData(answerd);
                    break;
            }
            return new StringData(text);
        }

        public void OnEditStarted()
        {
            // Read-only widgets keep their placeholder.
            if (IsReadOnly) return;
            editing = true;

            // The placeholder is cleared on editing only when the question had no answer at
            // initialisation.
            if (!hasAnswer && displayText != null)
            {
                displayText.Placeholder = null;
            }
        }

        public void OnEditEnded()
        {
            // Finishing an edit sends the answer to the engine, which re-runs the form's logic; a
            // failed check shows under the question.
            editing = false;
            var message = SaveAnswer();
            errorMessages.Visible = message != null;
        }

        public override void FocusWidget()
        {
            displayText.Focus();
        }

        public override void RefreshWidget(FormElementStateChange changeFlag)
        {
            // A calculated or changed value shows again; the label is black when enabled and grey
            // when read-only.
            if (changeFlag == FormElementStateChange.PageValue && !editing)
            {
                displayText.Text = Element.AnswerValue == null ? "" : Element.AnswerValue.GetDisplayText();
            }
            if (changeFlag == FormElementStateChange.Enabled || changeFlag == FormElementStateChange.PageValue)
            {
                displayText.Enabled = !IsReadOnly;
                QuestionLabel.FontColor = !IsReadOnly ? "#000000" : "#808080";
            }
        }
    }
}
