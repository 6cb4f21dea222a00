using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Synotec.Mobile;
using Synotec.Mobile.Presenters;
using System.Linq.Expressions;
using Synotec.Win.UI.Controls;
using Synotec.Mobile.Data.Models;
using Synotec.Mobile.Presenters.FormWidgets;

namespace Synotec.Win.Pages.FormWidgets
{
    public class DecimalWidget : StringWidget
    {
        /// <summary>
        /// Starts at -1, and nothing shown here assigns another value.
        /// </summary>
        private int _precision = -1;
        public override void ConfigAndAttach(FormVWidget vWidget)
        {
            
        }
        private void _OnAnswerKeyDown(object sender, KeyEventArgs e)
        {
           
        }
        /// <summary>
        /// Accepts all input, as the base does, so typed text is not filtered here.
        /// </summary>
        protected override bool AnswerAllowPartialTextUpdate(string destination, int from, int to, string source)
        {
            return true;
        }
        public override void OnDetach() { }
    }
}
