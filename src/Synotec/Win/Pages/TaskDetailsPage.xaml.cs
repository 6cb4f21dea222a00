using Synotec.Mobile.Presenters;
using Synotec.Mobile.UI;
using System.Linq.Expressions;

namespace Synotec.Win.Pages
{
    public partial class TaskDetailsPage : ShelledPageBase
    {
		/// <summary>
		/// Casting throws if the attached presenter is not a TaskDetailsPR.
		/// </summary>
		public new TaskDetailsPR Presenter => (TaskDetailsPR)base.Presenter;

        public TaskDetailsPage()
        {
            InitializeComponent();
            Move_L(1);
        }

        protected override void AttachPage()
        {
            base.AttachPage();
            Presenter.OnActivityLayoutChanged += DisplayActivities;
        }

        /// <summary>
        /// Each activity change appends just the last activity, and earlier ones remain.
        /// </summary>
        void DisplayActivities(VDynamicLayout<TaskDetailsVActivity> activities)
        {
            Activities.Children.Add(activities.LastItemOrDefault);
        }
    }
}
