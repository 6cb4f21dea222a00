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

        /// <summary>
        /// The files the user picks are handed to the presenter, which queues them for upload.
        /// </summary>
        private void AddFileBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog { Multiselect = true };
            if (dialog.ShowDialog() == true)
            {
                Presenter.FilesPicked(dialog.FileNames);
            }
        }
    }
}
