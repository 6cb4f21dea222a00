using System;
using System.Collections.Generic;
using System.Linq;
using Synotec.Common;
using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters
{
    /// <summary>
    /// The parts of the task details page as its presenter names them, each on the page's own
    /// elements: the task's name, status and description on the header, the claim and reassign
    /// sections on their layouts, the activity rows on Activities, and the dialogs on the page's
    /// dialog.
    /// </summary>
    public partial class TaskDetailsVPage
    {
        private TaskProgressSpinner _progressSpinner;
        private TaskRestrictedSection _restrictedSection;
        private TaskActivityList _taskList;
        private TaskUserPicker _dynamicSecondField;

        public TaskProgressSpinner ProgressSpinner => _progressSpinner ?? (_progressSpinner = new TaskProgressSpinner(this));
        public TaskRestrictedSection RestrictedSection => _restrictedSection ?? (_restrictedSection = new TaskRestrictedSection(this));
        public TaskActivityList TaskList => _taskList ?? (_taskList = new TaskActivityList(this));
        public TaskUserPicker DynamicSecondField => _dynamicSecondField ?? (_dynamicSecondField = new TaskUserPicker(ReassignHeader.ReassignUsers));

        public VLabel TaskName => TaskHeader.Name;
        public VLabel TaskDescription => AdditionalInfo;
        public VLabel TaskCreatedOn => CompleteAt;
        public TaskText TaskStatus => new TaskText(TaskHeader.Description);

        /// <summary>
        /// The reassign section: its label, and the claim section: its button.
        /// </summary>
        public TaskSection RestrictedSectionSegmentOne => new TaskSection(ReassignHeader, ReassignHeader.ReassignLabel, DynamicSecondField);
        public TaskSection RestrictedSectionSegmentTwo => new TaskSection(ClaimHeader, ClaimHeader.Claim, null);

        public TaskText DialogHeader => new TaskText(null, t => Dialog.Title = t);
        public TaskText DialogMessage => new TaskText(null, t => Dialog.Message = t);
        public TaskSection DialogMessageLayout { get; } = new TaskSection(new VLayout(), new VLabel(), null);

        public Action DynamicDialogOkay { get; set; }
        public Action DynamicDialogCancel { get; set; }
        public string DynamicDialogOkayText { get; set; } = "Ok";
        public string DynamicDialogCancelText { get; set; } = "Cancel";

        public TaskScroller StackScroller { get; } = new TaskScroller();

        public void StackScrollToTop()
        {
            StackScroller.ScrollPosition = 0;
        }

        /// <summary>
        /// Shows the page's dialog with the texts and Ok/Cancel its caller set before asking, or the
        /// reassign section when its caller set no Ok.
        /// </summary>
        internal void ShowTaskDialog(bool show)
        {
            if (!show)
            {
                ReassignHeader.Visible = false;
                return;
            }
            if (DynamicDialogOkay == null)
            {
                ReassignHeader.Visible = true;
                return;
            }
            Dialog.Option1 = DynamicDialogOkayText;
            Dialog.Option2 = DynamicDialogCancelText;
            Dialog.OptionSelected = o => (o == 0 ? DynamicDialogOkay : DynamicDialogCancel)?.Invoke();
            Dialog.Show();
        }
    }

    public class TaskProgressSpinner
    {
        private readonly VPage _page;

        public TaskProgressSpinner(VPage page)
        {
            _page = page;
        }

        public void Show(string message = null)
        {
            _page.LoadingIndicator.Title = message ?? "Please wait...";
            _page.LoadingIndicator.Show();
        }

        public void Hide()
        {
            _page.LoadingIndicator.Dismiss();
        }
    }

    public class TaskRestrictedSection
    {
        private readonly TaskDetailsVPage _page;

        public TaskRestrictedSection(TaskDetailsVPage page)
        {
            _page = page;
        }

        /// <summary>
        /// The claim, accept/reject and reassign parts together.
        /// </summary>
        public bool Visible
        {
            get { return _page.ReassignLink.Visible; }
            set { _page.ReassignLink.Visible = value; if (!value) { _page.ClaimHeader.Visible = false; _page.AccepRejectHeader.Visible = false; } }
        }

        public bool ShowDialog
        {
            set { _page.ShowTaskDialog(value); }
        }

        /// <summary>
        /// The second part shows the task's state to the user it is assigned to.
        /// </summary>
        public void CreateSegmentTwo()
        {
            _page.ClaimHeader.Visible = true;
            _page.ClaimHeader.Claim.Enabled = false;
        }

        /// <summary>
        /// The second part offers the claim.
        /// </summary>
        public void AddSegments(string first, string second)
        {
            _page.ClaimHeader.Visible = true;
            _page.ClaimHeader.Claim.Enabled = true;
            _page.ClaimHeader.Claim.Text = second;
        }

        public void SegmentTwoShadow()
        {
            _page.ClaimHeader.Visible = false;
        }
    }

    /// <summary>
    /// A text on the page: a label's, or one handed on.
    /// </summary>
    public class TaskText
    {
        private readonly VLabel _label;
        private readonly Action<string> _set;

        public TaskText(VLabel label, Action<string> set = null)
        {
            _label = label;
            _set = set ?? (t => _label.Text = t);
        }

        public object Text
        {
            set { _set(value?.ToString()); }
        }

        public VColor ForeColor
        {
            set { if (_label != null) _label.FontColor = value; }
        }
    }

    /// <summary>
    /// A section of the page: its layout, its text and what a tap on it does.
    /// </summary>
    public class TaskSection
    {
        private readonly VLayout _layout;
        private readonly VLabel _text;
        private readonly TaskUserPicker _picker;

        public TaskSection(VLayout layout, VLabel text, TaskUserPicker picker)
        {
            _layout = layout;
            _text = text;
            _picker = picker;
        }

        public string Text
        {
            set { _text.Text = value; }
        }

        public VColor BackColor
        {
            set { _layout.BgColor = value; }
        }

        public Action ItemTapped
        {
            set { _text.Tapped = e => value?.Invoke(); }
        }

        public TaskSection AddHorizontalLayout()
        {
            return this;
        }

        public void AddPaddedLabel(string text)
        {
            _text.Text = text;
        }

        public void AddDropdownMenuItems(List<KeyValue> items, bool clear)
        {
            _picker.AddDropdownMenuItems(items, clear);
        }

        public void SetSelectedValue(string value)
        {
            _picker.SetSelectedValue(value);
        }
    }

    /// <summary>
    /// The users to reassign a task to, on the reassign picker; a user's Key is its id.
    /// </summary>
    public class TaskUserPicker
    {
        private readonly VPicker _picker;
        private List<KeyValue> _items = new List<KeyValue>();

        public TaskUserPicker(VPicker picker)
        {
            _picker = picker;
        }

        public void AddDropdownMenuItems(List<KeyValue> items, bool clear)
        {
            _items = clear ? new List<KeyValue>(items ?? new List<KeyValue>()) : _items.Concat(items ?? new List<KeyValue>()).ToList();
            _picker.ApplyItemsSource(_items.Select((k, i) => new VPickerItem { Index = i, Text = k.Val }).ToList());
        }

        public void SetSelectedValue(string value)
        {
            _picker.SelectedIndex = _items.FindIndex(k => k.Key == value);
        }

        public string SelectedValue => _picker.SelectedIndex >= 0 && _picker.SelectedIndex < _items.Count ? _items[_picker.SelectedIndex].Key : null;

        public void Clear()
        {
            AddDropdownMenuItems(null, true);
        }
    }

    public class TaskScroller
    {
        public int ScrollPosition
        {
            get { return AppConfig.Navigation?.LastScrollY ?? 0; }
            set { if (AppConfig.Navigation != null) AppConfig.Navigation.LastScrollY = value; }
        }
    }

    /// <summary>
    /// The activity rows, on the page's Activities.
    /// </summary>
    public class TaskActivityList
    {
        private readonly TaskDetailsVPage _page;

        public TaskActivityList(TaskDetailsVPage page)
        {
            _page = page;
        }

        public Action<VDynamicLayout<TaskDetailsVActivity>> RowAdded { get; set; }

        public void ClearItems()
        {
            _page.Activities.Clear();
        }

        public TaskActivityRow AddHorizontalLayout()
        {
            var activity = new TaskDetailsVActivity();
            _page.Activities.Add(activity);
            var row = new TaskActivityRow(this, activity);
            RowAdded?.Invoke(_page.Activities);
            return row;
        }
    }

    /// <summary>
    /// One activity row: its icon, its text and what a tap on it does.
    /// </summary>
    public class TaskActivityRow
    {
        private readonly TaskActivityList _list;
        private readonly TaskDetailsVActivity _activity;

        public TaskActivityRow(TaskActivityList list, TaskDetailsVActivity activity)
        {
            _list = list;
            _activity = activity;
            Padding = new TaskPadding();
        }

        public int ItemId { get; set; }

        public string CustomImageName
        {
            set { _activity.Icon.Icon = value; }
        }

        public bool ShowFlexibleImage { get; set; }

        public int ImageWidth
        {
            set { _activity.Icon.Size = value; }
        }

        public TaskPadding Padding { get; }

        public int FlexAlignment { get; set; }

        public Action<TaskActivityList, int> ItemTapped
        {
            set { _activity.Tapped = e => value?.Invoke(_list, ItemId); }
        }

        public TaskRowLabel AddLabel(string text)
        {
            _activity.Details.Text = text;
            return new TaskRowLabel(_activity.Details);
        }

        public TaskRowImage AddImage(string name)
        {
            return new TaskRowImage();
        }

        public void SetFlexPolicy(int id, int alignment, int grow)
        {
        }
    }

    public class TaskPadding
    {
        public void AddAbsolute(int chartDesignWidth)
        {
        }
    }

    public class TaskRowLabel
    {
        private readonly VLabel _label;

        public TaskRowLabel(VLabel label)
        {
            _label = label;
        }

        public int Id => 0;

        public int FontSize
        {
            set { _label.FontSize = value; }
        }
    }

    public class TaskRowImage
    {
        public int ImageWidth { get; set; }
        public int Align { get; set; }
    }

    public static class TaskDialogExtensions
    {
        /// <summary>
        /// The shell sizes its dialogs to their content, so the height asked for is not needed.
        /// </summary>
        public static void SetDialogHeight(this VDialogBox dialog, int height)
        {
        }
    }
}
