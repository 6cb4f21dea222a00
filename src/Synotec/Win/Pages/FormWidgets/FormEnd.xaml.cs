using Synotec.Mobile.Presenters;
using Synotec.Mobile.Presenters.FormWidgets;
using Synotec.Win.Pages;
using Synotec.Win.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Synotec.Win.Pages.FormWidgets
{
    /// <summary>
    /// Interaction logic for FormEnd.xaml
    /// </summary>
    public partial class FormEnd : UserControl
    {
        public FormEnd()
        {
            // This creates UploadBtn, UploadAndPrintBtn and the other named elements, which stay
            // null until it runs.
            InitializeComponent();
        }

        /// <summary>
        /// The end page: the V view's description, logo and upload buttons joined to the named
        /// elements.
        /// </summary>
        public FormEnd(FormEndVView view) : this()
        {
            FormWidgetBase.JoinByName(view, this);
        }
    }
}
