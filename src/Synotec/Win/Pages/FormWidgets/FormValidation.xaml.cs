using Synotec.Mobile;
using Synotec.Mobile.Data.Models;
using Synotec.Mobile.DB;
using Synotec.Mobile.Presenters.FormWidgets;
using Synotec.Mobile.UI;
using Synotec.Win.Codes.FormWidgets;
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
    }
}
