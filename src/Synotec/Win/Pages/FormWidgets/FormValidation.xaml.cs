using Synotec.Mobile;
using Synotec.Mobile.Presenters.FormWidgets;
using Synotec.Mobile.UI;
using Synotec.Win.UI.Controls;
using System.Windows;
using System.Windows.Controls;

namespace Synotec.Win.Pages.FormWidgets
{
    /// <summary>
    /// Interaction logic for FormValidation.xaml
    /// </summary>
    public partial class FormValidation : UserControl
    {
        public FormValidation()
        {
            // This builds the XAML tree; InvalidItems and the other named elements are null until
            // it runs.
            InitializeComponent();
        }

        /// <summary>
        /// The header, then one row per answer that fails; tapping a row jumps to its question.
        /// </summary>
        public FormValidation(Synotec.Mobile.Presenters.FormValidationVView view) : this()
        {
            InvalidItems.Children.Add(view.Header.ToNative());
            foreach (var item in view.InvalidList.Children)
            {
                var row = item.ToNative();
                row.Margin = new Thickness(10, 5, 10, 5);
                // The row raises the item's tap itself (a V layout taps on mouse down).
                row.Cursor = System.Windows.Input.Cursors.Hand;
                InvalidItems.Children.Add(row);
            }
        }
    }
}
