using System.Linq;
using Android.Graphics;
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
    /// Lists Model.UploadFiles. Each row's Data holds the file's index in that list.
    /// </summary>
    public class TaskFilesPR : PagePresenterBase<Task, TaskFilesVPage>
    {
        public TaskFilesPR()
        {
        }

        protected override void InitialiseModel(object[] parameters)
        {
        }

        protected override void InitialisePage()
        {
            // Items are built first; adding them and notifying the adapter happen on the GUI
            // thread.
            var list = Model.UploadFiles.Select((file, i) => GenFileItem(i)).ToList();

            IOnGUIThread(() =>
            {
                Page.ItemsList.AdapterItems.AddRange(list);
                Page.ItemsList.SetAdapterAndNotifyChanged();
            });
        }

        private VListItem GenFileItem(int index)
        {
            var fileItem = new VListItem(Model.UploadFiles[index].Name);

            // A missing local file takes precedence and is shown in gray whatever ServerUri holds.
            if (FileService.FileExists(Model.UploadFiles[index].LocalPath) == false)
            {
                fileItem.SetText("TaskFilesPR_No_Local_File_Found".Translate());
                fileItem.Deep1.SetTextColor(Color.Gray);
            }
            else if (string.IsNullOrWhiteSpace(Model.UploadFiles[index].ServerUri) == false)
            {
                fileItem.SetText("TaskFilePR_Local_File_Sent".Translate());
            }
            else
            {
                fileItem.SetText("TaskFilePR_Local_File_Sent".Translate());
            }

            // The index stays meaningful only while the order of UploadFiles is unchanged.
            fileItem.Data = index;

            return fileItem;
        }

        public void ItemTapped(VListView v, int position)
        {
        }

        public override void OnResume()
        {
            Page.ItemsList = Page.FindViewById<VListView>(Resource.Id.TaskFilesActivity_ItemsList);
            Page.ItemsList.Overlay = Page.FindViewById(Resource.Id.TaskFilesActivity_ItemsOverlay);
            Page.ItemsList.Empty = Page.FindViewById(Resource.Id.TaskFilesActivity_Empty);

            IOnUiThread(() => Page.SetContentView(Resource.Layout.TaskFilesActivity));
        }

        private void OnViewFile(string path)
        {
            FileService.OpenFile(path);
        }
    }
}
