using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Synotec.Mobile;
using Synotec.Mobile.Presenters;
using Synotec.Mobile.Data.Models;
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
            
        }
        /// <summary>
        /// Gate for typed text: returning false drops the keystroke. The base accepts everything;
        /// IntegerWidget and DecimalWidget override it.
        /// </summary>
        protected virtual bool AnswerAllowPartialTextUpdate(string destination, int from, int to, string source)
        {
            return true;
        }
        private void _OnAnswerPaste(object sender, DataObjectPastingEventArgs e)
        {
            // This is null when the pasted data has no string form.
            var text = e.SourceDataObject.GetData(typeof(string)) as string;
        }
        private void _OnAnswerPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            int selectionStart = this._answer.SelectionStart;
            int selectionLength = this._answer.SelectionLength;

            string newText = this._answer.Text.Remove(selectionStart, selectionLength).Insert(selectionStart, e.Text);
            // from and to are the inclusive positions of the typed text, so typing "ab" at caret 3
            // gives from 3 and to 4. The text passed in still holds any selected characters.
            e.Handled = !this.AnswerAllowPartialTextUpdate(_answer.Text, selectionStart, selectionStart + (e.Text.Length - 1), e.Text);
        }
        private void _OnAnswerGotFocus(object sender, RoutedEventArgs e)
        {
          
        }
        private void _OnAnswerLostFocus(object sender, RoutedEventArgs e)
        {
           
        }
        public override void OnDetach() { }
    }
}
