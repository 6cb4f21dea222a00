namespace Synotec.Mobile.Presenters
{
    using System.Collections.Generic;
    using System.Linq;

    using Common;
    using Common.ServiceModel.Mobile.v1_7;

    using Models;

    using UI;

    using TaskStatus = Common.ServiceModel.Mobile.TaskStatus;

    /// <summary>
    /// Presenter for the task list. It shows the non-deleted tasks from AppState and opens a task's
    /// details page when its row is tapped.
    /// </summary>
    public class TasksPR : PagePresenterBase<List<Task>, TasksVPage>
    {
        public TasksPR() : base("Tasks") { }

        protected override void InitialiseModel(object[] parameters)
        {
            // Deleted tasks are filtered out here, so marking a task deleted removes it from the
            // list.
            Model = AppState.Tasks.Where(t => !t.Deleted).ToList();
        }

        protected override void InitialisePage()
        {
            // Cleared first so a refresh rebuilds the rows instead of appending to them. A null
            // Model leaves the list empty.
            View.TaskList.ClearItems();
            if (Model != null)
            {
                for (int i = 0; i < Model.Count; i++)
                {
                    View.TaskList.AddItem(TaskLayout(i));
                }
            }

        }

        private VListItem TaskLayout(int index)
        {          
            Task t = Model[index];
            return new VoatmanOverflowTaskList(this, t);
        }

        #region Event Handlers

        protected override void SetNavBar()
        {
            base.SetNavBar();
            AddNavBarButton("ic_arrow_back_left");
            AddNavBarButton("ic_refresh");
        }

        protected override void NavBtnTapped(int btnIndex)
        {
            switch (NavBar.Layout.ChildIndexToId(btnIndex))
            {
                case Constants.AlignLeft:
                    Pop();
                    break;
                case Constants.AlignRight:
                    // Refresh reuses OnResume, which reloads from storage before rebuilding.
                    OnResume();
                    break;
            }
        }

        public override void OnResume()
        {
            // Replaces AppState.Tasks with the stored active tasks before the model and rows are
            // rebuilt.
            AppState.Tasks = TaskManager.GetActiveTasksForUser(AppState.LoggedInUser.Id);
            InitialiseModel(null);
            InitialisePage();
        }

        #endregion

        public void TaskItemTapped(VListView v, int position)
        {
            // position matches Model because the rows are added in Model order.
            Task t = Model[position];
            if (t.Status == TaskStatus.Unclaimed)
            {
                v.Items[position].FlipCell(PageManager.Stack(PageNames.TaskDetails, t.Id), 1000);
            }
            else if (t.Status == TaskStatus.Claimed && t.AssignedUserId == AppState.LoggedInUser.Id)
            {
                v.Items[position].FlipCell(PageManager.Stack(PageNames.TaskDetails, t.Id), 1000);
            }
            else if (t.Status == TaskStatus.Claimed && t.AssignedUserId > 0)
            {
                v.Items[position].FlipCell(PageManager.Stack(PageNames.TaskDetails, t.Id), 1000);
            }
            else if (t.Status == TaskStatus.Accepted)
            {
                v.Items[position].FlipCell(PageManager.Stack(PageNames.TaskDetails, t.Id), 1000);
            }
        }
    }
}
