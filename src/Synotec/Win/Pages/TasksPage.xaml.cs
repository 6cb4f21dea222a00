/*
 * Tasks screen whose Presenter property casts the base presenter to TasksPR; construction loads
 * the markup and calls Move_L(1).
 */
using Synotec.Mobile.Presenters;
using System.Windows.Controls;

namespace Synotec.Win.Pages
{
    public partial class TasksPage: ShelledPageBase
    {
        public new TasksPR Presenter => (TasksPR)base.Presenter;

        public TasksPage()
        {
            InitializeComponent();
            Move_L(1);
        }
    }
}
