using Synotec.Mobile.ViewModels;
using Synotec.Win.UI.Controls;
using System.Configuration.Assemblies;
using System.Windows.Controls;

namespace Synotec.Win.Pages
{
    public partial class TaskFilesPage : ShelledPageBase
    {
        /// <summary>
        /// Casting throws if the attached presenter is not a TaskFilesPR.
        /// </summary>
        public new TaskFilesPR Presenter => (TaskFilesPR)base.Presenter;

        public TaskFilesPage()
        {
            InitializeComponent();
            Move_L(1);
        }
    }
}
