/*
 * Free-text answer box and base of the integer and decimal widgets: a wrapping text box sized to
 * the V-answer's line count and attached to that V-element. Typed text (PreviewTextInput) and
 * pasted text both pass through AnswerAllowPartialTextUpdate, which here allows everything and
 * which subclasses override. Focus puts the caret at the end, and leaving the box trims
 * surrounding white space. OnDetach removes the input and focus handlers.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Synotec.Mobile;
using Synotec.Mobile.Presenters;
using Synotec.Win.UI.Controls;
using System.Windows.Threading;
using Synotec.Mobile.Presenters.FormWidgets;

namespace Synotec.Win.Pages.FormWidgets  
{
    public class StringWidget : FormWidgetBase
    {
        protected TextBox _answer;
        public override void ConfigAndAttach(FormVWidget vWidget)
        {
            base.ConfigAndAttach(vWidget);
            var stringWidget = (StringVWidget)vWidget;
            _answer = new TextBox { MinWidth = 240, HorizontalAlignment = HorizontalAlignment.Stretch, TextWrapping = TextWrapping.Wrap };
            // Return is accepted only when more than one line is asked for; a Lines of 0 or less
            // still gives one visible line through the Max.
            _answer.AcceptsReturn = stringWidget.Answer.Lines > 1;
            _answer.MinLines = System.Math.Max(1, stringWidget.Answer.Lines);
            DataObject.AddPastingHandler(_answer, _OnAnswerPaste);
            _answer.PreviewTextInput += _OnAnswerPreviewTextInput;
            _answer.GotFocus += _OnAnswerGotFocus;
            _answer.LostFocus += _OnAnswerLostFocus;
            AddToHorizontalLayout(_answer);
            stringWidget.Answer.Attach(_answer);
        }
        /// <summary>
        /// Arguments are the current text, the index where the new text goes, that index plus the
        /// new text's length minus one, and the new text; returning false blocks the change.
        /// </summary>
        protected virtual bool AnswerAllowPartialTextUpdate(string destination, int from, int to, string source)
        {
            return true;
        }
        private void _OnAnswerPaste(object sender, DataObjectPastingEventArgs e)
        {
            // Pasted data that is not text comes back null and cancels the paste.
            var text = e.SourceDataObject.GetData(typeof(string)) as string;
            // Pasted text goes through the same gate as typed text.
            if (text == null || !this.AnswerAllowPartialTextUpdate(_answer.Text, _answer.SelectionStart, _answer.SelectionStart + text.Length - 1, text))
                e.CancelCommand();
        }
        private void _OnAnswerPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            int selectionStart = this._answer.SelectionStart;
            int selectionLength = this._answer.SelectionLength;

            string newText = this._answer.Text.Remove(selectionStart, selectionLength).Insert(selectionStart, e.Text);
            e.Handled = !this.AnswerAllowPartialTextUpdate(_answer.Text, selectionStart, selectionStart + (e.Text.Length - 1), e.Text);
        }
        private void _OnAnswerGotFocus(object sender, RoutedEventArgs e)
        {
            // The caret goes to the end of the answer.
            _answer.CaretIndex = _answer.Text.Length;
        }
        private void _OnAnswerLostFocus(object sender, RoutedEventArgs e)
        {
            _answer.Text = _answer.Text.Trim();
        }
        public override void OnDetach()
        {
            if (_answer == null)
                return;
            _answer.PreviewTextInput -= _OnAnswerPreviewTextInput;
            _answer.GotFocus -= _OnAnswerGotFocus;
            _answer.LostFocus -= _OnAnswerLostFocus;
        }
    }
}
