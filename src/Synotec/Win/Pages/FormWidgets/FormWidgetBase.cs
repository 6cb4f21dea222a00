using Synotec.Mobile.Presenters;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Synotec.Win.UI;
using Synotec.Mobile.Presenters.FormWidgets;
using Synotec.Mobile.UI;
using Synotec.Win.UI.Controls;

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
        /// <summary>
        /// Builds the widget's frame (the question text over the help text, then the answer
        /// controls side by side or one above another, as the V-widget says) and attaches the
        /// V-widget's title and help labels; each widget then adds and attaches its own controls.
        /// </summary>
        public virtual void ConfigAndAttach(FormVWidget vWidget)
        {
            Margin = new Thickness(10, 5, 10, 5);
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            _HeaderLayout = new Grid();
            _HeaderLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            _HeaderLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            SetRow(_HeaderLayout, 0);
            Children.Add(_HeaderLayout);
            GenQuestionText(vWidget);
            GenHelpText(vWidget);

            _QuestionLayout = new Grid();
            _HorizontalLayout = new StackPanel { Orientation = vWidget.IsHorizontal ? Orientation.Horizontal : Orientation.Vertical };
            _QuestionLayout.Children.Add(_HorizontalLayout);
            SetRow(_QuestionLayout, 1);
            Children.Add(_QuestionLayout);
            IsEnabled = true;
        }
        protected virtual void GenQuestionText(FormVWidget vWidget)
        {
            _QuestionText = new TextBlock { TextWrapping = TextWrapping.Wrap, FontSize = vWidget.IsSmall ? 14 : 16, FontWeight = FontWeights.SemiBold };
            SetRow(_QuestionText, 0);
            _HeaderLayout.Children.Add(_QuestionText);
            vWidget.TitleText?.Attach(_QuestionText);
        }
        protected virtual void GenHelpText(FormVWidget vWidget)
        {
            _HelpText = new TextBlock { TextWrapping = TextWrapping.Wrap, FontSize = 12, Foreground = System.Windows.Media.Brushes.Firebrick };
            SetRow(_HelpText, 1);
            _HeaderLayout.Children.Add(_HelpText);
            vWidget.HelpText?.Attach(_HelpText);
        }
        protected void AddToHorizontalLayout(FrameworkElement element)
        {
            // A subclass must create _HorizontalLayout before calling this, or the call throws
            // NullReferenceException.
            _HorizontalLayout.Children.Add(element);
        }
        /// <summary>
        /// A button for the V-button, attached to it and added to the answer controls; none when
        /// the V-button is not there.
        /// </summary>
        protected void AddButton(VButton vButton)
        {
            if (vButton == null)
                return;
            var button = new IconButton { Margin = new Thickness(0, 5, 5, 5), MinWidth = 120 };
            AddToHorizontalLayout(button);
            vButton.Attach(button);
        }
        /// <summary>
        /// A text block for the V-label, attached to it and added to the answer controls.
        /// </summary>
        protected void AddLabel(VLabel vLabel)
        {
            if (vLabel == null)
                return;
            var text = new TextBlock { TextWrapping = TextWrapping.Wrap, VerticalAlignment = VerticalAlignment.Center };
            AddToHorizontalLayout(text);
            vLabel.Attach(text);
        }
        /// <summary>
        /// An image for the V-image, attached to it and added to the answer controls.
        /// </summary>
        protected void AddImage(VImage vImage)
        {
            if (vImage == null)
                return;
            var image = new Image { MaxHeight = 240, HorizontalAlignment = HorizontalAlignment.Left, Stretch = System.Windows.Media.Stretch.Uniform };
            AddToHorizontalLayout(image);
            vImage.Attach(image);
        }
        /// <summary>
        /// Joins the V elements a view holds in its properties to the native elements of the same
        /// name under root (as a V-page is joined to its page).
        /// </summary>
        public static void JoinByName(VLayout view, FrameworkElement root)
        {
            foreach (var property in VPropertyManager.GetPropertiesOfType(view, typeof(VVisualElement)))
            {
                var element = property.GetValue(view) as VVisualElement;
                var native = root.FindName(property.Name) as FrameworkElement;
                if (element == null || native == null)
                    continue;
                element.Attach(native);
            }
        }
        /// <summary>
        /// Hook run when the widget is detached; the default does nothing.
        /// </summary>
        public virtual void OnDetach() { }
    }
}
