using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Synotec.Mobile;
using Synotec.Mobile.Data.Models;
using Synotec.Mobile.Presenters;
using Synotec.Mobile.Presenters.FormWidgets;
using Synotec.Win.UI.Controls;

namespace Synotec.Win.Pages.FormWidgets
{
    public class IntegerWidget : StringWidget
    {
        public override void ConfigAndAttach(FormVWidget vWidget)
        {
           
        }
        private void _OnAnswerKeyDown(object sender, KeyEventArgs e)
        {
           
        }

        /// <summary>
        /// Returning true lets every keystroke through, the same as StringWidget's default.
        /// </summary>
        protected override bool AnswerAllowPartialTextUpdate(string destination, int from, int to, string source)
        {
            return true;
        }
        public override void OnDetach() { }
    }
}
