/*
 * Presents a free-text question: when no view is set yet it chooses an integer, decimal or string
 * V-widget from the answer's data type, then names and styles the label, help text and a new text
 * box, and seeds the box from the stored answer. When editing ends, the text is converted to the
 * element's data type and stored as its answer, and form logic reruns for this element.
 * InitialiseView must run before the edit handlers, since it fills the fields they use. Helpers
 * derive a hint, an input format and a line count from the answer format.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Synotec.Mobile.UI;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Data;
using Synotec.Common;

namespace Synotec.Mobile.Presenters.FormWidgets
{
    public class StringWidgetPR : FormWidgetPresenter<StringVWidget>
    {
        private VLabel displayLabel;
        private VTextBox displayText;
        private VLabel errorMessages;
        /// <summary>
        /// Captured from Element.HasAnswer in InitialiseView and not updated afterwards;
        /// OnEditStarted reads it to decide whether to clear the placeholder.
        /// </summary>
        private bool hasAnswer = false;
        private bool useBlueText = false;
        
        protected override void InitialiseView()
        {
            // Integer and decimal questions get their own V-widget, so the native widget that
            // shows them filters the keys typed.
            if (_v == null)
                View = Element.AnswerDataType == FormDataType.Integer ? new IntegerVWidget() : Element.AnswerDataType == FormDataType.Decimal ? new DecimalVWidget() : new StringVWidget();
            base.InitialiseView();
            // TitleText and HelpText are renamed so the FindName lookups below return them:
            // txtLabel is the title and lblCorrectError the help text.
            View.TitleText.Name = "txtLabel";
            View.HelpText.Name = "lblCorrectError";
            // The answer box is created here and registered both as View.Answer and as a child, so
            // FindName can find it as tbDisplayText.
            View.Children.Add(View.Answer = new VTextBox { Name = "tbDisplayText" });
            displayLabel = View.FindName<VLabel>("txtLabel");

            useBlueText = DisplayQuestionnaire.UseBlueText;
            // The barcode label is optional in the layout; when present it shows the
            // questionnaire's barcode only for barcode-scan questions, else an empty string.
            if (View.WidgetView.FindName<VLabel>("lblBarcode") != null)
            {
                var barcode = View.WidgetView.FindName<VLabel>("lblBarcode");
                barcode.Text = Element.BarcodeScanQuestion.IsPresent() ? DisplayQuestionnaire.Barcode : "";
                barcode.Decorators.Add(theme.GetDetailLabelStyle());
            }

            if (displayLabel != null)
            {
                displayLabel.Text = Element.DisplayName;
                displayLabel.TextDecorators.Add(theme.GetPromptTextStyle());
            }
            errorMessages = View.FindName<VLabel>("lblCorrectError");
            displayText = View.FindName<VTextBox>("tbDisplayText");
            this.QuestionLabel = displayLabel;

            // The help label ends visible with both detail and info styles added, showing the
            // prompt and answer options joined by one space and trimmed.
            if (errorMessages != null)
            {
                errorMessages.IsVisible = false;
                errorMessages.Decorators.Add(theme.GetDetailLabelStyle());
                errorMessages.Text = (Element.Prompt.EmptyIfNull() + " " + Element.GetAnswerOptionsAsString()).Trim();
                errorMessages.IsVisible = true;
                errorMessages.Decorators.Add(theme.GetInfoLabelStyle());
            }
            if(displayText != null)
            {
                // The text box is seeded from the stored answer.
                displayText.Text = (string)Element.Answer.SafeGetValue();
                hasAnswer = Element.HasAnswer;

                displayText.FormatType = Element.AnswerFormat;
                displayText.Enabled = !View.IsReadOnly;
                displayText.EditStarted = OnEditStarted;
                displayText.EditEnded = OnEditEnded;

                // Only the Password scan option masks the typed text.
                if (Element.BarcodeScanQuestion.HasValue &&
                    Element.BarcodeScanQuestion.Value == FormAnswerScanOption.Password)
                {
                    displayText.IsPassword = true;
                }
            }
        }

        #region Form Logic Core

        protected virtual string GetAnswerHint()
        {
            var hint = "";

            // hint is still empty at this point, so the prompt-and-options text is used on every
            // call; with a null prompt, EmptyIfNull and Trim leave just the options text.
            if (String.IsNullOrWhiteSpace(hint))
            {
                hint = (Element.Prompt.EmptyIfNull() + " " + Element.GetAnswerOptionsAsString()).Trim();
            }

            // A password barcode question replaces that text with PasswordMask.
            if (Element is BarcodeScanQuestionDef &&
                (Element as BarcodeScanQuestionDef).FormAnswerScanOption == FormAnswerScanOption.Password)
            {
                hint = PasswordMask;
            }

            return hint;
        }

        protected VInputFormat GetInputFormat()
        {
            // Only Email, Integer, Decimal and NumbersList map to an input format; every other
            // answer format, and any unlisted one, gives VInputFormat.None.
            var format = VInputFormat.None;

            switch (Element.AnswerFormat)
            {
                case FormAnswerFormat.Text:
                    break;
                case FormAnswerFormat.Email:
                    format = VInputFormat.Email;
                    break;
                case FormAnswerFormat.Name:
                    break;
                case FormAnswerFormat.PhoneNumber:
                    break;
                case FormAnswerFormat.Url:
                    break;
                case FormAnswerFormat.IpAddress:
                    break;
                case FormAnswerFormat.Country:
                    break;
                case FormAnswerFormat.Password:
                    break;
                case FormAnswerFormat.Date:
                    break;
                case FormAnswerFormat.Individual:
                    break;
                case FormAnswerFormat.Integer:
                    format = VInputFormat.Integer;
                    break;
                case FormAnswerFormat.Decimal:
                    format = VInputFormat.Decimal;
                    break;
                case FormAnswerFormat.Currency:
                    break;
                case FormAnswerFormat.QrCode:
                    break;
                case FormAnswerFormat.Barcode:
                    break;
                case FormAnswerFormat.NumbersList:
                    format = VInputFormat.NumbersList;
                    break;
                case FormAnswerFormat.EmailList:
                    break;
                case FormAnswerFormat.Guid:
                    break;
                case FormAnswerFormat.Image:
                    break;
                case FormAnswerFormat.Audio:
                    break;
                case FormAnswerFormat.RemindMe:
                    break;
                case FormAnswerFormat.DialNumber:
                    break;
                case FormAnswerFormat.SendMail:
                    break;
                case FormAnswerFormat.OpenUrl:
                    break;
                default:
                    break;
            }

            return format;
        }

        protected int GetLines()
        {
            // Text, QrCode and Barcode answers get 4 lines; every other format returns 0.
            var lines = 0;

            switch (Element.AnswerFormat)
            {
                case FormAnswerFormat.Text:
                case FormAnswerFormat.QrCode:
                case FormAnswerFormat.Barcode:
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
        }

        public override IAnswerData GetAnswer()
        {
            // The answer is read from the view's text, not from Element.Answer.
            return new StringData(View.Text);
        }

        /// <summary>
        /// A failed TryParse leaves the type's default in the answer, so "abc" stores 0 for Integer
        /// and 0m for Decimal or Currency; an empty Integer or Decimal box stores no answer.
        /// </summary>
        protected void SetAnswer(VTextBox v)
        {
            switch (Element.AnswerDataType)
            {
                case FormDataType.Integer:
                    int answeri;
                    int.TryParse(v.Text, out answeri);
                    Element.Answer = string.IsNullOrWhiteSpace(v.Text) ? null : (object)answeri;
                    break;
                case FormDataType.Decimal:
                    Decimal answerd;
                    // Dots become the user culture's decimal separator before parsing, so "3.5"
                    // under a culture with a comma separator is parsed as "3,5", giving 3.5.
                    Decimal.TryParse(v.Text.Replace(".", DisplayQuestionnaire.UserCulture.NumberFormat.NumberDecimalSeparator), NumberStyles.Number, DisplayQuestionnaire.UserCulture, out answerd);
                    Element.Answer = string.IsNullOrWhiteSpace(v.Text) ? null : (object)answerd;
                    break;
                case FormDataType.Boolean:
                    bool answert;
                    Boolean.TryParse(v.Text, out answert);
                    // Boolean has no empty check: empty or unparsed text stores false.
                    Element.Answer = answert;
                    break;
                case FormDataType.Currency:
                    Decimal answerc;
                    Decimal.TryParse(v.Text.Replace(".", DisplayQuestionnaire.UserCulture.NumberFormat.NumberDecimalSeparator), NumberStyles.Number, DisplayQuestionnaire.UserCulture, out answerc);
                    // Currency has no empty check either, so an empty box stores 0m rather than no
                    // answer.
                    Element.Answer = answerc;
                    break;
                default:
                    // Every other data type stores the raw text.
                    Element.Answer = v.Text;
                    break;
            }

        }

        public void OnEditStarted()
        {
            // Read-only widgets leave the placeholder as it is.
            if (View.IsReadOnly) return;

            if (!hasAnswer && displayText != null)
            {
                // With no answer when the view was built, the placeholder is cleared once typing
                // begins.
                displayText.Placeholder = null;
            }
        }

        public void OnEditEnded()
        {
            // The answer is written before logic runs, so UpdateLogic for this element's index
            // sees the typed value.
            SetAnswer(displayText);
            UpdateLogic(new HashSet<Int32> { Element.Index });
        }

        public override void FocusWidget()
        {
            View.FocusWidget();
        }

        public override void RefreshWidget(FormElementStateChange changeFlag)
        {
            // Only the Enabled flag is handled. The label, where the layout has one, is black when
            // enabled and grey (128,128,128) when disabled.
            if (changeFlag.HasFlag((FormElementStateChange.Enabled)))
            {
                View.IsEnabled = Element.IsEnabled;
                if (QuestionLabel != null)
                    QuestionLabel.TextColor = Element.IsEnabled ? new RGB(0, 0, 0) : new RGB(128, 128, 128); 
            }
        }
    }
}
