using System.Windows;
using System.Windows.Controls;

namespace Synotec.Win.Pages.FormWidgets
{
    public partial class FormStart : UserControl
    {
        public FormStart()
        {
            // Builds the named elements from FormStart.xaml, which stay null until this runs.
            InitializeComponent();
        }

        /// <summary>
        /// The start page of the form: the V view's labels and images joined to the named
        /// elements.
        /// </summary>
        public FormStart(Synotec.Mobile.Presenters.FormStartVView view) : this()
        {
            FormWidgetBase.JoinByName(view, this);
        }
    }
}
