using Synotec.Mobile.Presenters;
using System.Windows;
using System.Windows.Controls;
using Synotec.Win.UI;
using Synotec.Mobile.Presenters.FormWidgets;
using Synotec.Win.UI.Controls;
using Synotec.Win.UI.Helpers;
using Synotec.Mobile.Data.Models;

namespace Synotec.Win.Pages.FormWidgets
{
    /// <summary>
    /// Base for every question widget. Being a Grid, a widget can be added straight to a panel's
    /// children.
    /// </summary>
    public class FormWidgetBase : Grid
    {
        protected TextBlock _QuestionText;
        protected TextBlock _HelpText;

        protected Grid _HeaderLayout;
        protected Grid _QuestionLayout;
        protected StackPanel _HorizontalLayout;
        public virtual void ConfigAndAttach(FormVWidget vWidget)
        {

        }
        protected virtual void GenQuestionText(FormVWidget vWidget)
        {
            
        }
        protected virtual void GenHelpText(FormVWidget vWidget)
        {
           
        }
        protected void AddToHorizontalLayout(FrameworkElement element)
        {
            // A subclass must create _HorizontalLayout before calling this, or the call throws
            // NullReferenceException.
            _HorizontalLayout.Children.Add(element);
        }
        /// <summary>
        /// Hook run when the widget is detached; the default does nothing.
        /// </summary>
        public virtual void OnDetach() { }
    }
}
