using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Synotec.Common;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Mobile.Models;
using Synotec.Mobile.Presenters;
using Synotec.Mobile.UI;
using Synotec.Mobile.Utils;

namespace Synotec.Mobile.ViewModels
{
    public class TaskFilesVPage : VPage
    {
        public VListView ItemsList { get; set; }

        public TaskFilesVPage()
        { }
    }

    /// <summary>
    /// Lists Model.UploadFiles. Each row's position is the file's index in that list.
    /// </summary>
    public class TaskFilesPR : PagePresenterBase<Task, TaskFilesVPage>
    {
        public TaskFilesPR()
        {
        }

        /// <summary>
        /// The task's id comes first in the parameters.
        /// </summary>
        protected override void InitialiseModel(object[] parameters)
        {
            Model = Task.Get((Guid)parameters[0]);
            Page = new TaskFilesVPage { ItemsList = new VListView() };
        }

        protected override void InitialisePage()
        {
            // Items are built first; adding them and notifying the list happen on the GUI
            // thread.
            var list = Model.UploadFiles.Select((file, i) => GenFileItem(i)).ToList();

            Context.QueueOnUiThread(() =>
            {
                Page.ItemsList.GetItemFn = i => list[i];
                Page.ItemsList.ItemTapped = ItemTapped;
                Page.ItemsList.SetModel(list);
            });
        }

        private VListItem GenFileItem(int index)
        {
            var fileItem = new VListItem();
            fileItem.TitleLeft.Text = Model.UploadFiles[index].Name;

            // A missing local file takes precedence and is shown in gray whatever ServerUri holds.
            if (AppConfig.FileSystem.FileExists(Model.UploadFiles[index].LocalPath) == false)
            {
                fileItem.SubLeft.Text = Translate("TaskFilesPR_No_Local_File_Found");
                fileItem.SubLeft.FontColor = "Gray";
            }
            else if (string.IsNullOrWhiteSpace(Model.UploadFiles[index].ServerUri) == false)
            {
                fileItem.SubLeft.Text = Translate("TaskFilePR_Local_File_Sent");
            }
            else
            {
                fileItem.SubLeft.Text = Translate("TaskFilePR_Local_File_Sent");
            }

            // The index stays meaningful only while the order of UploadFiles is unchanged.
            return fileItem;
        }

        /// <summary>
        /// A file kept here opens at once; one only the service holds is downloaded first.
        /// </summary>
        public void ItemTapped(VListView v, int position)
        {
            var file = Model.UploadFiles[position];
            if (AppConfig.FileSystem.FileExists(file.LocalPath))
            {
                OnViewFile(file.LocalPath);
            }
            else if (file.ServerUri != null)
            {
                AppConfig.Navigation.OpenFileAsync("/mobile/v2/files/" + TransferType.TaskFile + "/" + Uri.EscapeDataString(file.Name), Model.Id, TransferType.TaskFile, error => ShowInfoMessage(error));
            }
        }

        /// <summary>
        /// Files the user picked: each is kept with the task and queued for upload.
        /// </summary>
        public void FilesPicked(IEnumerable<string> paths)
        {
            foreach (var path in paths)
            {
                Model.QueueUpload(path);
            }
            Synotec.Mobile.Workers.TransferWorker.StartSilent();
            OnResume();
        }

        public override void OnResume()
        {
            base.OnResume();
            InitialisePage();
        }

        private void OnViewFile(string path)
        {
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        }

        /// <summary>
        /// The text for a content key; the key itself when no translation holds it.
        /// </summary>
        private static string Translate(string key)
        {
            string text = null;
            try
            {
                AppStrings.Current?.GetAllStrings()?.TryGetValue(key, out text);
            }
            catch (KeyNotFoundException)
            {
            }
            return string.IsNullOrEmpty(text) ? key : text;
        }
    }
}
