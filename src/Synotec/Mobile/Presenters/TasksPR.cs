namespace Synotec.Mobile.Presenters
{
    using System.Collections.Generic;
    using System.Linq;

    using Common;
    using Abstraction;
    using Workers;

    using Models;

    using UI;

    using TaskStatus = TaskDetailsStatus;

    /// <summary>
    /// Presenter for the task list. It shows the stored tasks not yet rejected or completed, grouped
    /// by status, and opens a task's details page when its row is tapped.
    /// </summary>
    public class TasksPR : PagePresenterBase<List<Task>, TasksVPage>
    {
        public TasksPR() : base("Tasks") { }

        protected override void InitialiseModel(object[] parameters)
        {
            if (Page == null)
            {
                Page = new TasksVPage();
            }
            Model = ListedTasks();
        }

        /// <summary>
        /// The stored tasks the list shows. Deleted, rejected and completed tasks are filtered out
        /// here, so marking a task deleted, rejecting or finishing it removes it from the list; the
        /// rest are grouped by status.
        /// </summary>
        public static List<Task> ListedTasks()
        {
            return Task.GetTasks(false).Where(t => !t.Deleted && t.Status != Common.TaskStatus.Rejected && t.Status != Common.TaskStatus.Completed).OrderBy(t => t.Status).ToList();
        }

        protected override void InitialisePage()
        {
            // The model is set again so a refresh rebuilds the rows instead of appending to them.
            // A null Model leaves the list empty.
            View.TaskList.GetItemFn = TaskLayout;
            View.TaskList.ItemTapped = TaskItemTapped;
            if (Model != null)
            {
                View.TaskList.SetModel(Model);
            }

        }

        private VListItem TaskLayout(int index)
        {          
            Task t = Model[index];
            var item = new VListItem();
            item.TitleLeft.Text = t.Name;
            item.SubLeft.Text = t.StartByText;
            item.TitleRight.Text = t.Status.ToString();
            item.SubRight.Text = t.IsOverdue ? "Overdue" : t.CompleteByText;
            return item;
        }

        private void Pop()
        {
            ExitPage();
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
            switch (btnIndex)
            {
                case 0:
                    Pop();
                    break;
                case 1:
                    // Refresh reuses OnResume, which syncs the tasks and reloads from storage before
                    // rebuilding.
                    OnResume();
                    break;
            }
        }

        public override void OnResume()
        {
            // Replaces AppConfig.Tasks with the stored active tasks before the model and rows are
            // rebuilt, and again once a sync of the user's tasks has run.
            AppConfig.Tasks = TaskManager.GetActiveTasksForUser(AppConfig.User.Id);
            base.OnResume();
            TransferScheduler.UserTaskSearch(Transfer.PRIORITY_REALTIME);
            TransferWorker.Start(() => Context.QueueOnUiThread(() =>
            {
                InitialiseModel(null);
                InitialisePage();
            }), Transfer.PRIORITY_REALTIME);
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
                AppConfig.Navigation.Navigate(AppView.TaskDetail, new object[] { t.Id });
            }
            else if (t.Status == TaskStatus.Claimed && t.AssignedUserId == AppConfig.User.Id)
            {
                AppConfig.Navigation.Navigate(AppView.TaskDetail, new object[] { t.Id });
            }
            else if (t.Status == TaskStatus.Claimed && t.AssignedUserId > 0)
            {
                AppConfig.Navigation.Navigate(AppView.TaskDetail, new object[] { t.Id });
            }
            else if (t.Status == TaskStatus.Accepted)
            {
                AppConfig.Navigation.Navigate(AppView.TaskDetail, new object[] { t.Id });
            }
        }
    }
}
