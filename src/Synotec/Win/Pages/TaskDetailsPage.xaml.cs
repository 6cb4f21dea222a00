using Synotec.Mobile.Presenters;
using Synotec.Mobile.UI;
using Synotec.Win.UI.Controls;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;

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
            // The rows built before the page was attached are shown first.
            foreach (var activity in Presenter.Page.Activities)
            {
                Activities.Children.Add(ActivityRow(activity));
            }
            Presenter.OnActivityLayoutChanged += DisplayActivities;
        }

        /// <summary>
        /// Each activity change appends just the last activity; the first row of a rebuilt list
        /// clears the rows shown before.
        /// </summary>
        void DisplayActivities(VDynamicLayout<TaskDetailsVActivity> activities)
        {
            if (activities.Count == 1) Activities.Children.Clear();
            Activities.Children.Add(ActivityRow(activities.LastOrDefault()));
        }

        /// <summary>
        /// A row for the activity: its details and subtitle beside its check box, each joined to
        /// the activity's V element.
        /// </summary>
        static UIElement ActivityRow(TaskDetailsVActivity activity)
        {
            var row = new Grid();
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var text = new StackPanel();
            var details = new TextBlock { TextWrapping = TextWrapping.Wrap };
            var subtitle = new TextBlock();
            var check = new IconCheckBox { IsHitTestVisible = false };
            text.Children.Add(details);
            text.Children.Add(subtitle);
            row.Children.Add(text);
            Grid.SetColumn(check, 1);
            row.Children.Add(check);
            activity.Attach(row);
            activity.Details.Attach(details);
            activity.Subtitle.Attach(subtitle);
            activity.Checkbox.Attach(check);
            return row;
        }

        /// <summary>
        /// The task's files open on their own page.
        /// </summary>
        private void TaskFilesBtn_Click(object sender, RoutedEventArgs e)
        {
            Presenter.TaskFilesTapped();
        }
    }
}
