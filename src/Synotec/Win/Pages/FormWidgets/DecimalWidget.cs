/*
 * Number box for decimal answers, built on the string widget's text box. It narrows the box and
 * swallows the space key. Through AnswerAllowPartialTextUpdate it also rejects any typed or pasted
 * text that would not leave a valid partial decimal.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Synotec.Mobile;
using Synotec.Mobile.Presenters;
using System.Linq.Expressions;
using Synotec.Win.UI.Controls;
using Synotec.Mobile.Presenters.FormWidgets;

namespace Synotec.Win.Pages.FormWidgets
{
    public class DecimalWidget : StringWidget
    {
        /// <summary>
        /// Maximum digits after the point; -1 means no limit on decimals.
        /// </summary>
        private int _precision = -1;
        public override void ConfigAndAttach(FormVWidget vWidget)
        {
            base.ConfigAndAttach(vWidget);
            _answer.MinWidth = 120;
            _answer.HorizontalAlignment = HorizontalAlignment.Left;
            // In a WPF text box a space does not arrive through PreviewTextInput, so the text gate
            // alone would not see it; this key handler catches it instead.
            _answer.PreviewKeyDown += _OnAnswerKeyDown;
        }
        private void _OnAnswerKeyDown(object sender, KeyEventArgs e)
        {
            // A space is not part of a number.
            e.Handled = e.Key == Key.Space;
        }
        /// <summary>
        /// Digits, one decimal point ("." or the culture's separator), a minus sign only at the
        /// start, and no more decimals than the precision allows (-1: any).
        /// </summary>
        protected override bool AnswerAllowPartialTextUpdate(string destination, int from, int to, string source)
        {
            var separator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            // The candidate text inserts source at from without removing any selection, with from
            // clamped to the text length. Example: destination "12.3", from 4, source "4" gives
            // "12.34", which has two decimals.
            var result = destination.Substring(0, System.Math.Min(from, destination.Length)) + source + destination.Substring(System.Math.Min(from, destination.Length));
            var hasPoint = false;
            var decimals = 0;
            for (var i = 0; i < result.Length; i++)
            {
                var c = result[i];
                if (char.IsDigit(c))
                {
                    if (hasPoint)
                        decimals++;
                    continue;
                }
                if (c == '-' && i == 0)
                    continue;
                // A character matches if it is "." or any character of the culture's separator
                // string; a second point of either kind falls through to rejection.
                if ((c == '.' || separator.IndexOf(c) >= 0) && !hasPoint)
                {
                    hasPoint = true;
                    continue;
                }
                return false;
            }
            // Example with a precision of 1: "12.34" counts 2 decimals and is refused, while
            // "-1.5" passes because its minus sign is at index 0.
            return _precision < 0 || decimals <= _precision;
        }
        public override void OnDetach()
        {
            base.OnDetach();
            if (_answer != null)
                _answer.PreviewKeyDown -= _OnAnswerKeyDown;
        }
    }
}
