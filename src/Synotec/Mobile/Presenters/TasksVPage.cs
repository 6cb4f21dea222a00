/*
 * Task list page: one list view with a white background, titled "Tasks".
 */
namespace Synotec.Mobile.Presenters
{
    using UI;

    public class TasksVPage : VPage
    {
        public VListView TaskList { get; set; }

        public TasksVPage() : base("Tasks")
        {
            TaskList = new VListView();
            TaskList.BgColor = "#ffffff";
        }
    }
}
