/*
 * Whole-number box built on the string widget's text box. It narrows the box and swallows the
 * space key. Only digits, and a leading minus, get through the text gate for typing and pasting.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Synotec.Mobile;
using Synotec.Mobile.Presenters;
using Synotec.Mobile.Presenters.FormWidgets;
using Synotec.Win.UI.Controls;

namespace Synotec.Win.Pages.FormWidgets
{
    public class IntegerWidget : StringWidget
    {
        public override void ConfigAndAttach(FormVWidget vWidget)
        {
            base.ConfigAndAttach(vWidget);
            _answer.MinWidth = 120;
            _answer.HorizontalAlignment = HorizontalAlignment.Left;
            _answer.PreviewKeyDown += _OnAnswerKeyDown;
        }
        private void _OnAnswerKeyDown(object sender, KeyEventArgs e)
        {
            // A space is not part of a whole number.
            e.Handled = e.Key == Key.Space;
        }

        /// <summary>
        /// Digits, and a minus sign only at the start.
        /// </summary>
        protected override bool AnswerAllowPartialTextUpdate(string destination, int from, int to, string source)
        {
            for (var i = 0; i < source.Length; i++)
            {
                var c = source[i];
                if (char.IsDigit(c))
                    continue;
                // The gate checks only the inserted text. A minus passes when it lands at index 0
                // and the current text does not already start with one. Example: typing "-" at
                // index 0 into "42" passes, but into "-42" it is refused.
                if (c == '-' && from + i == 0 && !destination.StartsWith("-"))
                    continue;
                return false;
            }
            return true;
        }
        public override void OnDetach()
        {
            base.OnDetach();
            if (_answer != null)
                _answer.PreviewKeyDown -= _OnAnswerKeyDown;
        }
    }
}
