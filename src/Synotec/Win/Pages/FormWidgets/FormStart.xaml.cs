using System.Windows;
using System.Windows.Controls;
using Synotec.Win.Pages.Forms;

namespace Synotec.Win.Pages.FormWidgets
{
    public partial class FormStart : UserControl
    {
        public FormStart()
        {
            // Builds the named elements from FormStart.xaml, which stay null until this runs.
            InitializeComponent();
        }
    }
}
