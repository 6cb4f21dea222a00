/*
 * Shows one task and lets the user work on it. InitialiseModel loads the task and its activities
 * by the Guid it is given and connects the page's buttons to this presenter, and InitialisePage
 * then builds the status colour, the assignment text, the restricted section and one row per
 * activity. Tapping a row goes to ActivitySelected, which may take a GPS fix first, and then to
 * OpenFormEntry, which fetches the activity's form and opens it. Claim, Accept, Reject,
 * reassigning and finishing each change the AppConfig.Tasks entry found by _id, call the task
 * service, and on success reload AppConfig.Tasks and leave the page.
 */
using System.Collections.Generic;

namespace Synotec.Mobile.Presenters
{
    using System;
    using System.Web;

    using Common;
    using Common.ServiceModel.Mobile;
    using Abstraction;

    using Models;

    using UI;

    using TaskStatus = TaskDetailsStatus;

    /// <summary>
    /// Page presenter with a Task model and a TaskDetailsVPage view, titled "Task Details" through
    /// the base constructor.
    /// </summary>
    public class TaskDetailsPR : PagePresenterBase<Task, TaskDetailsVPage>
    {
        /// <summary>
        /// The activity chosen by the last ActivitySelected call, or null before any row is chosen;
        /// OpenFormEntry, ConfirmOpenFormEntry, NotesChanged, IsCurrentActivityRequired and
        /// ActivityTapped all read it.
        /// </summary>
        private TaskActivity _currentActivity;

        /// <summary>
        /// The StackScroller position, recorded by NotesChanged and TextBoxFocused, and only while
        /// the text box is attached.
        /// </summary>
        private int _lastScrollPosition;

        /// <summary>
        /// Each user's id as a string paired with the user's name; the GetUsersAsync callback in
        /// InitialisePage builds it, and it stays null until that callback runs.
        /// </summary>
        private List<KeyValue> _users;
        /// <summary>
        /// The task's activities from TaskManager; a row's ItemId is its activity's index here, so
        /// a row position picks its activity from this list.
        /// </summary>
        public List<TaskActivity> Activities { get; set; }

        /// <summary>
        /// Set when the left button pops to a page whose index name ends with "-"; the next
        /// OnResume clears it and pops one more page instead of resuming.
        /// </summary>
        private bool _doBackOnResume;

        private int _iconWidth;

        public TaskDetailsPR()
            : base("Task Details") { }

        /// <summary>
        /// parameters[0] must be the task's Guid, or the cast throws. Page must be set before
        /// JoinPage, because JoinPage reaches the buttons through View.
        /// </summary>
        protected override void InitialiseModel(object[] parameters)
        {
            _id = (Guid)parameters[0];
            Page = new TaskDetailsVPage();
            JoinPage();
            View.ProgressSpinner.Show("Getting task from database");
            Model = TaskManager.GetTask(_id, false);
            Activities = TaskManager.GetTaskActivities(_id);
            View.ProgressSpinner.Hide();
        }

        /// <summary>
        /// Reads Model and Activities, so it runs only after InitialiseModel has loaded them.
        /// </summary>
        protected override void InitialisePage()
        {
            // A task with no assignee that has never been claimed starts with the restricted
            // section hidden and goes on to the claim branch below, which offers the claim.
            if (Model.AssignedUserId <= 0 && Model.ClaimedOn == null)
            {
                // Nothing really to do here
                View.RestrictedSection.Visible = false;
            }

            View.RestrictedSection.Visible = true;

            View.TaskName.Text = Model.Name;
            // A null or empty description shows the fixed fallback text instead.
            View.TaskDescription.Text = Util.IfNullOrEmpty(Model.Description, "No description supplied");
            View.TaskCreatedOn.Text = $"Created {Model.CreatedOn.ToSynotecString()}";
            View.TaskStatus.Text = Model.Status;

            // Any status other than these three keeps the label's default colour.
            switch (Model.Status)
            {
                case TaskStatus.Unclaimed:
                    View.TaskStatus.ForeColor = new VColor(AppConstants.RedColour);
                    break;
                case TaskStatus.Claimed:
                    View.TaskStatus.ForeColor = new VColor(AppConstants.GreyOrangeColour);
                    break;
                case TaskStatus.Accepted:
                    View.TaskStatus.ForeColor = new VColor(AppConstants.GreenColour);
                    break;
            }

            // An unassigned task, one the user holds or a claimed one (which SetNavBar offers to
            // reassign) loads the users. _users stays null until this callback runs with a
            // non-null list, and ReassignLink, HasUsers and GetUserPickerItems all read it.
            if (Model.AssignedUserId == 0 || Model.AssignedUserId == AppConfig.User.Id || Model.Status == TaskStatus.Claimed)
            {
                // On success the callback fills segment one's dropdown and preselects the current
                // user's id; a failure goes to Error, which logs it and shows its message.
                UserManager.GetUsersAsync(Model.OrganisationId, users =>
                {
                    if (users != null)
                    {
                        _users = new List<KeyValue>();
                        foreach (var vu in users)
                        {
                            // Ids are stored as strings so they compare directly with
                            // DynamicSecondField.SelectedValue in ApplyReassign and with the "0"
                            // key in GetUserPickerItems.
                            _users.Add(new KeyValue(Convert.ToString(vu.Id), vu.Name));
                        }
                        View.RestrictedSectionSegmentOne.AddDropdownMenuItems(_users, true);
                        View.RestrictedSectionSegmentOne.SetSelectedValue(Convert.ToString(AppConfig.User.Id));
                    }
                }).Catch(Error);
            }

            // AssignedUserId 0 means unassigned: the text names the claimer if there is one, and
            // the creator otherwise. A task assigned to the current user shows that user's own
            // name.
            if (Model.AssignedUserId == 0)
            {
                View.RestrictedSectionSegmentOne.Text = string.IsNullOrEmpty(Model.ClaimedByUsername)
                    ? $"Unassigned, created by {Model.CreatedByUsername}"
                    : $"Unassigned, claimed by {Model.ClaimedByUsername}";
            }
            else
            {
                View.RestrictedSectionSegmentOne.Text = $"Assigned to {(Model.AssignedUserId == AppConfig.User.Id ? AppConfig.User.Name : Model.AssignedUsername)}";
            }

            // Set the view for the current status and assigned user
            if (Model.AssignedUserId == AppConfig.User.Id)
            {
                // The current user's own task gets a second segment coloured by status, and a
                // Claimed task also shows the accept/reject header.
                View.RestrictedSection.CreateSegmentTwo();
                View.RestrictedSectionSegmentTwo.BackColor = new VColor("#ffffff");
                View.RestrictedSectionSegmentOne.BackColor = new VColor("#ffffff");

                switch (Model.Status)
                {
                    case TaskStatus.Unclaimed:
                        View.RestrictedSectionSegmentTwo.BackColor = new VColor("#dcdcdc");
                        break;

                    case TaskStatus.Claimed:
                        View.RestrictedSectionSegmentTwo.BackColor = new VColor(AppConstants.GreyOrangeColour);
                        View.AccepRejectHeader.Visible = true;
                        break;

                    case TaskStatus.Accepted:
                        View.RestrictedSectionSegmentTwo.BackColor = new VColor(AppConstants.GreenColour);
                        break;
                }

                View.RestrictedSectionSegmentTwo.AddHorizontalLayout().AddPaddedLabel($"Status: {Model.Status}");
            }
            else if (Model.AssignedUserId == 0 && Model.ClaimedOn == null)
            {
                // Only an unassigned task that has never been claimed gets the "Claim Task"
                // segment, and tapping it runs Claim. A task assigned to someone else, or an
                // unassigned task that was claimed before, gets no second segment here.
                View.RestrictedSection.AddSegments("Options", "Claim Task");
                View.RestrictedSectionSegmentTwo.BackColor = new VColor("#808080");
                View.RestrictedSectionSegmentTwo.AddHorizontalLayout().AddPaddedLabel($"Claim this task to process it");
                View.RestrictedSectionSegmentTwo.ItemTapped = Claim;
            }

            // With no activities the rows are not cleared, so TaskList keeps whatever items it
            // already holds.
            if (Activities.Count > 0)
            {
                View.TaskList.ClearItems();

                foreach (var btActivity in Activities)
                {
                    var btLayout = View.TaskList.AddHorizontalLayout();
                    // Rows and View.Activities share this index. ActivityTapped uses it to tick
                    // the check box of the matching activity.
                    btLayout.ItemId = Activities.IndexOf(btActivity);
                    btLayout.CustomImageName = !btActivity.Completed
                                                   ? AppConstants.ActivityIncomplete
                                                   : AppConstants.ActivityComplete;
                    // The row's check box shows from the start whether its activity is done.
                    View.Activities[btLayout.ItemId].Checkbox.IsChecked = btActivity.Completed;
                    btLayout.ShowFlexibleImage = true;
                    btLayout.ImageWidth = AppConstants.TaskListImageWidth;
                    btLayout.Padding.AddAbsolute(chartDesignWidth: AppConstants.TaskListImagePadding);

                    // The label is the HTML-decoded form name passed through Util.FixWidows,
                    // followed by the activity's source Guid in parentheses.
                    var btLabel =
                        btLayout.AddLabel(
                            $"{Util.FixWidows(HttpUtility.HtmlDecode(btActivity.FormName))} ({btActivity.SourceGuid})");

                    btLabel.FontSize = AppConstants.TaskListFontsize;
                    btLayout.ItemTapped = ActivityTapped;

                    var btArrowLabel = btLayout.AddImage("baseline_chevron_right_black_24");
                    btArrowLabel.ImageWidth = AppConstants.TaskListArrowWidth;
                    btArrowLabel.Align = Constants.Trailing;
                    // The label gets the stretch policy with factor 1, and the row centres its
                    // items across its height.
                    btLayout.SetFlexPolicy(btLabel.Id, Constants.AlignItemsStretch, 1);
                    btLayout.FlexAlignment = Constants.AlignItemsCenter;
                }
            }
        }

        #region restrictedSection

        /// <summary>
        /// The local entry is set to Claimed by the current user and saved before the server call.
        /// On success the server's UpdatedOn and activities replace the local ones, AppConfig.Tasks
        /// is reloaded and the page is popped and saved. A result without Success only hides the
        /// spinner and keeps the local Claimed state.
        /// </summary>
        private void Claim()
        {
            // GetTaskIndex(_id) is looked up again for each field, so every write goes to the
            // entry holding this task's Guid at that moment.
            AppConfig.Tasks[AppConfig.GetTaskIndex(_id)].UpdatedOn = DateTime.Now;
            AppConfig.Tasks[AppConfig.GetTaskIndex(_id)].Status = TaskStatus.Claimed;
            AppConfig.Tasks[AppConfig.GetTaskIndex(_id)].AssignedUserId = AppConfig.User.Id;
            AppConfig.Tasks[AppConfig.GetTaskIndex(_id)].AssignedUsername = AppConfig.User.Username;
            TaskManager.SaveTask(Model);
            View.ProgressSpinner.Show();
            TaskManager.Claim(Model.OrganisationId, Model.Id, AppConfig.User.Username).ThenDo(a =>
            {
                View.ProgressSpinner.Hide();

                if (a.Success)
                {
                    AppConfig.Tasks[AppConfig.GetTaskIndex(_id)].UpdatedOn = a.UpdatedDate;
                    Model.TaskActivities = a.TaskActivities;
                    TaskManager.SaveTask(Model);
                    AppConfig.Tasks = TaskManager.GetActiveTasksForUser(AppConfig.User.Id);
                    AppConfig.Navigation.SavePage(AppConfig.Navigation.Pop());
                }
            }).Catch(Error);
        }

        /// <summary>
        /// Opens the assignment dialog with the users in its dropdown. It reads _users, which the
        /// GetUsersAsync callback in InitialisePage fills. The nav bar is rebuilt and hidden while
        /// the dialog is open, and ReassignCancel shows it again.
        /// </summary>
        private void ReassignLink()
        {
            View.RestrictedSection.SegmentTwoShadow();
            View.DynamicDialogOkay = null;
            View.RestrictedSection.ShowDialog = true;
            View.DialogHeader.Text = "Task Assignment";
            View.DialogMessage.Text = "Choose a user to assign this task to:";
            View.DialogMessageLayout.BackColor = new VColor("#FFFFFF");
            View.DynamicSecondField.AddDropdownMenuItems(_users, true);

            View.Dialog.SetDialogHeight(20);

            SetNavBar();
            NavBar.ShowNavBar = false;
        }

        /// <summary>
        /// Closes the dialog and empties the dropdown. It is also the Cancel action of the
        /// missing-files dialog.
        /// </summary>
        private void ReassignCancel()
        {
            View.RestrictedSection.ShowDialog = false;
            View.DialogHeader.Text = "";
            View.DialogMessage.Text = "";
            View.DynamicSecondField.Clear();

            SetNavBar();
            NavBar.ShowNavBar = true;
        }

        /// <summary>
        /// Sends the selected user id to the server. On success the entry is marked Deleted,
        /// stamped with the server time, saved and reloaded, and the page is left; otherwise an
        /// error dialog is shown.
        /// </summary>
        private void ReassignApply()
        {
            View.ProgressSpinner.Show();
            TaskManager.Reassign(Model.OrganisationId, Model.Id, $"{View.DynamicSecondField.SelectedValue}").ThenDo(a =>
            {
                View.ProgressSpinner.Hide();
                if (a.Success)
                {
                    AppConfig.Tasks[AppConfig.GetTaskIndex(_id)].Deleted = true;
                    AppConfig.Tasks[AppConfig.GetTaskIndex(_id)].UpdatedOn = a.UpdatedDate;
                    TaskManager.SaveTask(Model);
                    AppConfig.Tasks = TaskManager.GetActiveTasksForUser(AppConfig.User.Id);
                    AppConfig.Navigation.SavePage(AppConfig.Navigation.Pop());
                }
                else
                {
                    DialogSpinner.Show("There was an error trying to remove this task from your list");
                }
            }).Catch(Error);
        }

        /// <summary>
        /// Same sequence as Claim: the entry is set to Accepted and saved locally first, then the
        /// server result brings in the new time and activities.
        /// </summary>
        private void Accept()
        {
            AppConfig.Tasks[AppConfig.GetTaskIndex(_id)].UpdatedOn = DateTime.Now;
            AppConfig.Tasks[AppConfig.GetTaskIndex(_id)].Status = TaskStatus.Accepted;
            TaskManager.SaveTask(Model);

            View.ProgressSpinner.Show();
            TaskManager.Accept(Model.OrganisationId, Model.Id).ThenDo(a =>
            {
                View.ProgressSpinner.Hide();
                if (a.Success)
                {
                    AppConfig.Tasks[AppConfig.GetTaskIndex(_id)].UpdatedOn = a.UpdatedDate;
                    Model.TaskActivities = a.TaskActivities;
                    TaskManager.SaveTask(Model);
                    AppConfig.Tasks = TaskManager.GetActiveTasksForUser(AppConfig.User.Id);
                    AppConfig.Navigation.SavePage(AppConfig.Navigation.Pop());
                }
            }).Catch(Error);
        }

        /// <summary>
        /// The reason typed in the accept/reject header goes to the server. On success the entry is
        /// marked Deleted, and AppConfig.Tasks is reloaded before the page is popped.
        /// </summary>
        private void Reject()
        {
            View.ProgressSpinner.Show();
            TaskManager.Reject(Model.OrganisationId, Model.Id, View.AccepRejectHeader.RejectReason.Text).ThenDo(a =>
            {
                View.ProgressSpinner.Hide();
                if (a.Success)
                {
                    AppConfig.Tasks[AppConfig.GetTaskIndex(_id)].Deleted = true;
                    AppConfig.Tasks[AppConfig.GetTaskIndex(_id)].UpdatedOn = a.UpdatedDate;
                    TaskManager.SaveTask(Model);
                    AppConfig.Tasks = TaskManager.GetActiveTasksForUser(AppConfig.User.Id);
                    AppConfig.Navigation.SavePage(AppConfig.Navigation.Pop());
                }
            }).Catch(Error);
        }

        #endregion

        #region Events

        /// <summary>
        /// position indexes Activities, and the matching definition is found in Model.Activities by
        /// ActivityId. A form with location questions needs a GPS fix before it opens. A form with
        /// fields opens at once. An activity with no fields is completed in place, but only when
        /// the task is Accepted; otherwise the user is told to accept the task first.
        /// </summary>
        public void ActivitySelected(int position)
        {
            _currentActivity = Activities[position];
            // Check GPS

            var act = Model.Activities.Find(x => x.Id == _currentActivity.ActivityId);
            if (act.HasFields && act.HasQuestionsWithLocations)
            {
                View.ProgressSpinner.Show("Getting GPS coordinates");
                // If the GPS fix fails, capture is stopped, the error is reported and two pages
                // are popped.
                GPSManager.GetCurrentLocation(5, 5000).ThenDo(OpenFormEntry).Catch(a =>
                {
                    View.ProgressSpinner.Hide();
                    QuitAllTasks();
                    Error(a);
                    AppConfig.Navigation.Pop(2);
                });
            }
            else if (act.HasFields)
            {
                OpenFormEntry();
            }
            else if (Model.Status == TaskStatus.Accepted)
            {
                // The activity is marked done locally with the current time and saved through
                // TaskManager; nothing is sent to the server here.
                AppConfig.Tasks[AppConfig.GetTaskIndex(_id)].UpdatedOn = DateTime.Now;
                _currentActivity.Completed = true;
                _currentActivity.CompletedDate = DateTime.Now;
                TaskManager.SaveTaskActivity(_currentActivity);
                // _currentActivity is now the completed activity at this position, so
                // ActivityTapped only ticks its check box and does not select it again.
                ActivityTapped(View.TaskList, position);
            }
            else
            {
                DialogSpinner.Show("You must accept this task to complete it.");
            }
        }

        /// <summary>
        /// Example: remaining 3 and total 10 give the header "3 of 10 missing.". Ok runs
        /// OpenFormEntry again, which checks the images once more, and Cancel closes the dialog
        /// through ReassignCancel.
        /// </summary>
        public void ShowConfirmMissingFilesDialog(int remaining, int total)
        {
            View.DialogHeader.Text = $"{remaining} of {total} missing.";
            View.DialogMessage.Text = $"You have {remaining} out of {total} images to receive to the server. We require the data to be available when the upload is made. Do you want to wait for this to complete?";
            View.DynamicDialogOkayText = "Ok";
            View.DynamicDialogCancelText = "Cancel";
            View.DynamicDialogCancel = ReassignCancel;
            View.DynamicDialogOkay = OpenFormEntry;
            View.RestrictedSection.ShowDialog = true;
        }

        /// <summary>
        /// The branches are checked in order: an invalid session logs out, a failed login with a
        /// 403 code asks the user to sign in again, and only then does a successful result build
        /// the form. Any exception is held until Finally, so the error is reported after the
        /// spinner is hidden.
        /// </summary>
        public void OpenFormEntry()
        {
            Exception exception = null;
            View.ProgressSpinner.Show("Opening form");
            var act = Model.Activities.Find(x => x.Id == _currentActivity.ActivityId);
            API.GetFormForActivity(act).ThenDo(a =>
            {
                View.ProgressSpinner.Hide();

                if (a.InvalidSession)
                {
                    Logout();
                }
                else if (a.LoginFailed && a.ResponseCode == 403)
                {
                    TimeoutVerify();
                }
                else if (a.Success)
                {
                    var taskActivityMetaData = TaskManager.GetTaskActivityMetaData(_currentActivity.ActivityId);
                    if (taskActivityMetaData == null)
                    {
                        throw new Exception("Activity metadata unavailable");
                    }

                    // The stored form values are copied onto the current activity, and the Form is
                    // built from that activity.
                    _currentActivity.FormValues = taskActivityMetaData.FormValues;

                    var form = new Form(_currentActivity, taskActivityMetaData, DataManager.ReferencesDB);
                    // Missing images are sent again first. If the metadata asks to wait for them
                    // and some are still missing after fetching, the dialog is shown and the
                    // method returns before ComputeValues or any navigation.
                    if (form.HasMissingImages() > 0)
                    {
                        form.ResendMissingImages(false);
                        if (taskActivityMetaData.WaitForImagesToSend)
                        {
                            var remaining = form.FetchAllMissingImages();
                            if (remaining > 0)
                            {
                                ShowConfirmMissingFilesDialog(remaining, form.GetFormValues().Count);
                                return;
                            }
                        }
                    }
                    form.ComputeValues();

                    // The Form page gets its model before navigation. A form with no values is
                    // saved empty under its Guid and the task details page is stacked again for
                    // _id; otherwise the form page is stacked. Both paths call DoNotSavePage
                    // first.
                    AppConfig.Navigation.Pages[PageNames.Form].Model = form;
                    if (form.GetFormValues().Count == 0)
                    {
                        AppConfig.Tasks[AppConfig.GetTaskIndex(_id)].UpdatedOn = DateTime.Now;
                        TaskManager.SaveTask(Model);
                        DataManager.SaveForm(form.Guid, null);
                        AppConfig.Navigation.DoNotSavePage();
                        AppConfig.Navigation.Stack(PageNames.TaskDetails, _id);
                    }
                    else
                    {
                        AppConfig.Navigation.DoNotSavePage();
                        AppConfig.Navigation.Stack(PageNames.Form);
                    }
                }
                else
                {
                    DialogSpinner.Show("This form is not available at the moment, try later. Please verify you have reported all your time at the number above.");
                }
            }).Catch(a =>
            {
                exception = a;
            }).Finally(() =>
            {
                View.ProgressSpinner.Hide();
                // The fetch runs on after this method returns, so its failure is reported here.
                if (exception != null) Error(exception);
            });
        }

        /// <summary>
        /// Starts the same GPS fix as ActivitySelected and opens the form through GPSSuccess once a
        /// position arrives. It returns true as soon as the request is started, before any position
        /// is known.
        /// </summary>
        private bool ValidateGPS()
        {
            View.ProgressSpinner.Show("Getting GPS coordinates");

            GPSManager.GetCurrentLocation(5, 5000).ThenDo(GPSSuccess).Catch(a =>
            {
                View.ProgressSpinner.Hide();
                QuitAllTasks();
                Error(a);
                AppConfig.Navigation.Pop(2);
            });

            return true;
        }

        private void GPSSuccess(GeoPosition a)
        {
            OpenFormEntry();
        }

        #endregion

        /// <summary>
        /// After the base buttons, "ic_list" is always added. An Accepted task gets a cancel
        /// button, plus a skip button when the current and previous page index names match. A
        /// reassign button is added for an unassigned task that was claimed, and for a Claimed task
        /// with an assignee.
        /// </summary>
        protected override void SetNavBar()
        {
            base.SetNavBar();
            AddNavBarButton("ic_list");
            if (Model.Status == TaskStatus.Accepted)
            {
                AddNavBarButton("ic_cancel");

                if (AppConfig.Navigation.GetCurrentPageIndexName() == AppConfig.Navigation.GetPreviousPageIndexName())
                {
                    AddNavBarButton("ic_skip");
                }
            }
            else if (Model.AssignedUserId == 0 && Model.ClaimedOn != null)
            {
                // Task unassigned, show reassign as an option
                AddNavBarButton("ic_reassign");
            }
            else if (Model.Status == TaskStatus.Claimed)
            {
                if (Model.AssignedUserId == AppConfig.User.Id)
                {
                    AddNavBarButton("ic_reassign");
                }
                else if (Model.AssignedUserId > 0)
                {
                    AddNavBarButton("ic_reassign");
                }
            }
        }

        protected override void NavBtnTapped(int btnIndex)
        {
            // ChildIndexToId maps index 0 to AlignLeft and every other index to AlignRight, so the
            // right case handles both button 1 and button 2.
            switch (NavBar.Layout.ChildIndexToId(btnIndex))
            {
                case Constants.AlignLeft:
                    QuitAllTasks();
                    AppConfig.Navigation.Pop();
                    // If the page reached by the pop has an index name ending in "-", OnResume
                    // pops once more.
                    if (AppConfig.Navigation.GetCurrentPageIndexName().EndsWith("-"))
                    {
                        _doBackOnResume = true;
                    }

                    break;
                case Constants.AlignRight:
                    // The third button is the skip button SetNavBar adds. That right
                    // button finishes the task on the server instead of opening a dialog.
                    if (btnIndex == 2)
                    {
                        QuitAllTasks();
                        View.ProgressSpinner.Show();
                        TaskManager.DoneWithTask(Model.OrganisationId, Model.Id).ThenDo(a =>
                            {
                                View.ProgressSpinner.Hide();
                                if (a.Success)
                                {
                                    AppConfig.Tasks[AppConfig.GetTaskIndex(_id)].Deleted = true;
                                    AppConfig.Tasks[AppConfig.GetTaskIndex(_id)].UpdatedOn = a.UpdatedDate;
                                    TaskManager.SaveTask(Model);
                                    AppConfig.Tasks = TaskManager.GetActiveTasksForUser(AppConfig.User.Id);
                                    AppConfig.Navigation.Pop();
                                }
                            }).Catch(Error);

                        return;
                    }
                    // Accepted opens the quit dialog, and Claimed opens the reassign dialog.
                    // Unclaimed opens the reassign dialog only when the task is unassigned and was
                    // claimed before.
                    switch (Model.Status)
                    {
                        case TaskStatus.Accepted:
                            ShowQuitDialog();
                            break;

                        case TaskStatus.Claimed:
                            ReassignLink();
                            break;

                        case TaskStatus.Unclaimed:
                            if (Model.AssignedUserId == 0 && Model.ClaimedOn != null)
                                ReassignLink();
                            break;
                    }

                    break;
            }
        }

        /// <summary>
        /// A pending back pop takes the place of the normal resume, and the flag is cleared first
        /// so it fires only once.
        /// </summary>
        public override void OnResume()
        {
            if (_doBackOnResume)
            {
                _doBackOnResume = false;
                AppConfig.Navigation.Pop();
            }
            else
            {
                base.OnResume();
            }
        }

        /// <summary>
        /// Ok leaves the task through QuitTaskOG. Cancel runs ChangeDialogColor, which closes the
        /// dialog, shows the nav bar again and scrolls the stack to the top.
        /// </summary>
        public void ShowQuitDialog()
        {
            View.RestrictedSection.SegmentTwoShadow();
            View.DialogHeader.Text = "Quit Task";
            View.DialogMessage.Text = "Are you sure? Any unsaved data will be lost.";
            View.DynamicDialogOkay = QuitTaskOG;
            View.DynamicDialogCancel = ChangeDialogColor;
            View.RestrictedSection.ShowDialog = true;

            SetNavBar();
            NavBar.ShowNavBar = false;
        }

        private void ChangeDialogColor()
        {
            NavBar.ShowNavBar = true;
            View.RestrictedSection.ShowDialog = false;
            SetNavBar();
            View.StackScrollToTop();
        }

        /// <summary>
        /// Reads the AppConfig.Tasks entry rather than Model.
        /// </summary>
        private bool IsNotUnclaimed(VVisualElement element) => AppConfig.Tasks[AppConfig.GetTaskIndex(_id)].Status != TaskStatus.Unclaimed;

        /// <summary>
        /// Pops the current page and saves the popped page.
        /// </summary>
        private void ReturnToPreviousPage(VVisualElement element) => AppConfig.Navigation.SavePage(AppConfig.Navigation.Pop());

        private bool IsClaimed(VVisualElement element) => Model.Status == TaskStatus.Claimed;

        /// <summary>
        /// Counts _users, which stays null until the GetUsersAsync callback has run.
        /// </summary>
        private bool HasUsers(VVisualElement element) => _users.Count > 0;

        private bool IsAlwaysVisible(VVisualElement element) => true;

        private bool IsNeverVisible(VVisualElement element) => false;

        /// <summary>
        /// Index is each item's position in the returned list. Example: keys "0" and "12" give
        /// items (0, "Default") and (1, "12"), each keeping its user's name as Text.
        /// </summary>
        private List<VPickerItem> GetUserPickerItems(VPickerBase picker)
        {
            var items = new List<VPickerItem>();
            foreach (var i in _users)
            {
                // A user whose Key is "0" becomes the "Default" item. Every other user keeps its
                // id as its ID.
                if (i.Key != "0")
                {
                    items.Add(new VPickerItem {Index = items.Count, Text = i.Val, ID = Convert.ToString(i.Key)});
                }
                else
                {
                    items.Add(new VPickerItem {Index = items.Count, Text = i.Val, ID = "Default"});
                }
            }

            return items;
        }

        /// <summary>
        /// Writes the time, the user id and the user name onto the AppConfig.Tasks entry, then
        /// saves Model. A picked ID other than "Default" must be numeric, or Convert.ToInt32
        /// throws.
        /// </summary>
        private void UserPicked(VPicker picker)
        {
            // The "Default" item stands for the user whose Key is "0".
            var picked = picker.Items[picker.SelectedIndex];
            AppConfig.Tasks[AppConfig.GetTaskIndex(_id)].UpdatedOn = DateTime.Now;
            AppConfig.Tasks[AppConfig.GetTaskIndex(_id)].AssignedUserId = picked.ID == "Default" ? 0 : Convert.ToInt32(picked.ID);
            AppConfig.Tasks[AppConfig.GetTaskIndex(_id)].AssignedUsername = picked.Text;
            TaskManager.SaveTask(Model);
        }

        private bool IsAccepted(VVisualElement element) => Model.Status == TaskStatus.Accepted;

        private bool CanEdit(VVisualElement element) => Model.Status == TaskStatus.Accepted;

        private bool CanSelect(VVisualElement element) => Model.Status == TaskStatus.Accepted;

        /// <summary>
        /// Returns false when no activity has been chosen yet; otherwise it returns whether the
        /// matching activity definition is required.
        /// </summary>
        private bool IsCurrentActivityRequired(VVisualElement element)
        {
            if (_currentActivity == null) return false;
            var act = Model.Activities.Find(x => x.Id == _currentActivity.ActivityId);
            return act.IsRequired;
        }

        private bool CanSubmit(VVisualElement element) => Model.Status == TaskStatus.Accepted;

        private bool IsShown(VVisualElement element) => true;

        /// <summary>
        /// Typed notes are stored as Headers on the current activity, if there is one.
        /// </summary>
        private void NotesChanged(VTextBox textBox)
        {
            if (_currentActivity != null)
            {
                _currentActivity.Headers = textBox.Text;
            }

            if (textBox.IsAttached)
            {
                _lastScrollPosition = View.StackScroller.ScrollPosition;
            }
        }

        private void TextBoxFocused(VTextBox textBox)
        {
            if (textBox.IsAttached)
            {
                _lastScrollPosition = View.StackScroller.ScrollPosition;
            }
        }

        /// <summary>
        /// Closes any open dialog before the login timeout page is stacked.
        /// </summary>
        private void ShowLoginTimeout()
        {
            View.RestrictedSection.ShowDialog = false;
            AppConfig.Navigation.Stack(PageNames.LoginTimeout);
        }

        /// <summary>
        /// Same steps as the skip button in NavBtnTapped: GPS capture stops, the server marks the
        /// task done, and on success the entry is marked Deleted, reloaded and the page popped.
        /// </summary>
        private void FinishTask()
        {
            QuitAllTasks();
            View.ProgressSpinner.Show();
            TaskManager.DoneWithTask(Model.OrganisationId, Model.Id).ThenDo(a =>
            {
                View.ProgressSpinner.Hide();
                if (a.Success)
                {
                    AppConfig.Tasks[AppConfig.GetTaskIndex(_id)].Deleted = true;
                    AppConfig.Tasks[AppConfig.GetTaskIndex(_id)].UpdatedOn = a.UpdatedDate;
                    TaskManager.SaveTask(Model);
                    AppConfig.Tasks = TaskManager.GetActiveTasksForUser(AppConfig.User.Id);
                    AppConfig.Navigation.Pop();
                }
            }).Catch(Error);
        }

        /// <summary>
        /// Wired to the reassign dialog's Apply button. A Reassigned result marks the entry
        /// Deleted. Any other successful action sets the entry to Claimed now, and when more than
        /// one user is loaded it also stores the selected id (for example "12" becomes 12) and its
        /// user's name, which is null if no key matches.
        /// </summary>
        private void ApplyReassign()
        {
            View.ProgressSpinner.Show();
            TaskManager.Reassign(Model.OrganisationId, Model.Id, $"{View.DynamicSecondField.SelectedValue}").ThenDo(a =>
            {
                View.ProgressSpinner.Hide();
                if (a.Success)
                {
                    if (a.Action == TaskAction.Reassigned)
                    {
                        AppConfig.Tasks[AppConfig.GetTaskIndex(_id)].Deleted = true;
                    }
                    else
                    {
                        if (_users.Count > 1)
                        {
                            Model.AssignedUserId = Convert.ToInt32(View.DynamicSecondField.SelectedValue);
                            AppConfig.Tasks[AppConfig.GetTaskIndex(_id)].AssignedUserId =
                                Convert.ToInt32(View.DynamicSecondField.SelectedValue);
                            AppConfig.Tasks[AppConfig.GetTaskIndex(_id)].AssignedUsername =
                                _users.Find(u => u.Key == View.DynamicSecondField.SelectedValue)?.Val;
                        }

                        AppConfig.Tasks[AppConfig.GetTaskIndex(_id)].Status = TaskStatus.Claimed;
                        AppConfig.Tasks[AppConfig.GetTaskIndex(_id)].ClaimedOn = DateTime.Now;
                    }

                    AppConfig.Tasks[AppConfig.GetTaskIndex(_id)].UpdatedOn = a.UpdatedDate;
                    // Copies this page's activity list onto the AppConfig.Tasks entry before saving and
                    // reloading.
                    AppConfig.Tasks[AppConfig.GetTaskIndex(_id)].TaskActivities = Activities;
                    // Saved only after the activities are copied, and AppConfig.Tasks is reloaded
                    // from storage before the page is popped.
                    TaskManager.SaveTask(Model);
                    AppConfig.Tasks = TaskManager.GetActiveTasksForUser(AppConfig.User.Id);
                    AppConfig.Navigation.SavePage(AppConfig.Navigation.Pop());
                }
                else
                {
                    DialogSpinner.Show("There was an error trying to remove this task from your list");
                }
            }).Catch(Error);
        }

        /// <summary>
        /// Does the same as OpenFormEntry: the same branch order, the same missing-images stop, the
        /// same navigation, and errors reported in Finally.
        /// </summary>
        private void ConfirmOpenFormEntry()
        {
            Exception exception = null;
            View.ProgressSpinner.Show("Opening form");
            var act = Model.Activities.Find(x => x.Id == _currentActivity.ActivityId);
            API.GetFormForActivity(act).ThenDo(a =>
            {
                View.ProgressSpinner.Hide();
                if (a.InvalidSession)
                {
                    Logout();
                }
                else if (a.LoginFailed && a.ResponseCode == 403)
                {
                    TimeoutVerify();
                }
                else if (a.Success)
                {
                    var taskActivityMetaData = TaskManager.GetTaskActivityMetaData(_currentActivity.ActivityId);
                    if (taskActivityMetaData == null)
                    {
                        throw new Exception("Activity metadata unavailable");
                    }

                    _currentActivity.FormValues = taskActivityMetaData.FormValues;

                    var form = new Form(_currentActivity, taskActivityMetaData, DataManager.ReferencesDB);
                    if (form.HasMissingImages() > 0)
                    {
                        form.ResendMissingImages(false);
                        if (taskActivityMetaData.WaitForImagesToSend)
                        {
                            var remaining = form.FetchAllMissingImages();
                            if (remaining > 0)
                            {
                                ShowConfirmMissingFilesDialog(remaining, form.GetFormValues().Count);
                                return;
                            }
                        }
                    }

                    form.ComputeValues();

                    AppConfig.Navigation.Pages[PageNames.Form].Model = form;
                    if (form.GetFormValues().Count == 0)
                    {
                        AppConfig.Tasks[AppConfig.GetTaskIndex(_id)].UpdatedOn = DateTime.Now;
                        TaskManager.SaveTask(Model);
                        DataManager.SaveForm(form.Guid, null);
                        AppConfig.Navigation.DoNotSavePage();
                        AppConfig.Navigation.Stack(PageNames.TaskDetails, _id);
                    }
                    else
                    {
                        AppConfig.Navigation.DoNotSavePage();
                        AppConfig.Navigation.Stack(PageNames.Form);
                    }
                }
                else
                {
                    DialogSpinner.Show(
                        "This form is not available at the moment, try later. Please verify you have reported all your time at the number above.");
                }
            }).Catch(a => { exception = a; }).Finally(() => { View.ProgressSpinner.Hide(); if (exception != null) Error(exception); });
        }

        #region Task Details Parts

        /// <summary>
        /// The task's Guid from parameters[0]; every AppConfig.Tasks lookup finds its entry with
        /// GetTaskIndex(_id).
        /// </summary>
        private Guid _id;

        /// <summary>
        /// The alignments the activity rows and the nav bar name.
        /// </summary>
        private static class Constants
        {
            /// <summary>
            /// AlignLeft and AlignRight are also the two ids that TaskNavBar.ChildIndexToId
            /// returns.
            /// </summary>
            public const int AlignLeft = 0;
            public const int AlignRight = 1;
            public const int Trailing = 2;
            public const int AlignItemsStretch = 3;
            public const int AlignItemsCenter = 4;
        }

        /// <summary>
        /// Raised with the activity rows each time one is added, so the page shows it.
        /// </summary>
        public event Action<VDynamicLayout<TaskDetailsVActivity>> OnActivityLayoutChanged;

        /// <summary>
        /// The page's buttons and rows reach this presenter.
        /// </summary>
        private void JoinPage()
        {
            // Each added row is passed on to OnActivityLayoutChanged, and does nothing when there
            // are no subscribers.
            View.TaskList.RowAdded = a => OnActivityLayoutChanged?.Invoke(a);
            View.AccepRejectHeader.Accept.Tapped = e => Accept();
            View.AccepRejectHeader.Reject.Tapped = e => Reject();
            // The reassign link opens the dialog, and the header's Cancel and Apply buttons lead
            // to ReassignCancel and ApplyReassign.
            View.ReassignTapped = ReassignLink;
            View.ReassignHeader.ReassignCancel.Tapped = e => ReassignCancel();
            View.ReassignHeader.ReassignApply.Tapped = e => ApplyReassign();
        }

        /// <summary>
        /// The nav bar as this page uses it: shown or hidden, its left button apart from the
        /// others.
        /// </summary>
        private new TaskNavBar NavBar => new TaskNavBar(Page.NavBar);

        /// <summary>
        /// Every read of NavBar creates a new wrapper over Page.NavBar, so the wrapper keeps no
        /// state of its own.
        /// </summary>
        public class TaskNavBar
        {
            private readonly VNavBar _bar;

            public TaskNavBar(VNavBar bar)
            {
                _bar = bar;
            }

            public bool ShowNavBar
            {
                set { _bar.Visible = value; }
            }

            /// <summary>
            /// Returns the wrapper itself, so NavBar.Layout.ChildIndexToId reads like a call on the
            /// layout.
            /// </summary>
            public TaskNavBar Layout => this;

            public int ChildIndexToId(int index)
            {
                return index == 0 ? Constants.AlignLeft : Constants.AlignRight;
            }
        }

        /// <summary>
        /// A tapped row starts its activity; a row whose activity has just been completed shows
        /// it done.
        /// </summary>
        private void ActivityTapped(TaskActivityList list, int position)
        {
            // The tick applies only when the tapped row is the current activity and that activity
            // is completed; any other tap selects the row's activity.
            if (_currentActivity != null && Activities.IndexOf(_currentActivity) == position && _currentActivity.Completed)
            {
                View.Activities[position].Checkbox.IsChecked = true;
                return;
            }
            ActivitySelected(position);
        }

        private void Error(Exception e)
        {
            // Logs the exception with the task's Guid, then shows its message to the user.
            Serilog.Log.Error(e, "Task {0}", _id);
            DialogSpinner.Show(e.Message);
        }

        /// <summary>
        /// Stops what the page has running for an activity: a GPS fix being taken.
        /// </summary>
        private void QuitAllTasks()
        {
            // AppConfig.Geo may be null, and listening is stopped only while a capture is running.
            if (AppConfig.Geo != null && AppConfig.Geo.IsCapturing)
            {
                AppConfig.Geo.StopListening();
            }
        }

        /// <summary>
        /// The quit dialog's Ok: the task's page is left; what is not saved is lost.
        /// </summary>
        private void QuitTaskOG()
        {
            // The nav bar hidden by ShowQuitDialog is shown again before GPS capture stops and the
            // page is popped.
            NavBar.ShowNavBar = true;
            QuitAllTasks();
            AppConfig.Navigation.Pop();
        }

        /// <summary>
        /// The session is no longer valid: back to the sign-in, the user's key dropped.
        /// </summary>
        private void Logout()
        {
            // Login credentials are cleared before navigation logs out.
            AppSettings.ClearLoginCredentials();
            AppConfig.Navigation.LogOut(null);
        }

        /// <summary>
        /// The service refused the user: sign in again.
        /// </summary>
        private void TimeoutVerify()
        {
            AppConfig.Navigation.Stack(PageNames.LoginTimeout);
        }

        /// <summary>
        /// Opens the task's files.
        /// </summary>
        public void TaskFilesTapped()
        {
            // The task's Guid is the only parameter passed to the task files view.
            AppConfig.Navigation.Navigate(Abstraction.AppView.TaskFiles, new object[] { _id });
        }

        #endregion
    }
}
