using System;
using System.Collections.Generic;
using System.Linq;
using Synotec.Mobile.UI;
using Synotec.Mobile.Workers;
using System.Windows;
using Synotec.Mobile.Models;
using Synotec.Common;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Mobile.Abstraction;
using System.Threading;
namespace Synotec.Mobile.Presenters
{
    /// <summary>
    /// Presenter for the settings page. It shows the current user, refreshes user settings on entry
    /// and runs the force upload.
    /// </summary>
    public class SettingsPR : PagePresenterBase<object, SettingsVPage>
    {
        #region Private Variables
        private bool _IsEditEnabled = false;
        private bool _IsPwdEditable = false;
        private string _OriginalPwd;

        private AppUser _User;
        private string _UploadStatus;
        private string _LastContentCheck;

        #endregion
        #region Constructor
        public SettingsPR() : base()
        {
        }

        #endregion

        #region Abstract Overrides
        /// <summary>
        /// Runs on entry. The loading overlay wraps only the settings fetch. Any failure in the
        /// fetch or the save below is swallowed, so the page still opens.
        /// </summary>
        protected override void InitialiseModel(object[] parameters)
        {
            this.Page = new SettingsVPage();
            try
            {
                this.User = UserManager.CurrentUser;
                AppConfig.Navigation.ShowLoading("Checking for latest settings...");
                string stat = UserManager.FetchUserSettings();
                AppConfig.Navigation.HideLoading();
                // Taken after the fetch, so it holds whatever the fetch left on the user. The
                // update check and the password-change handler read from this snapshot.
                this._OriginalPwd = this.User.PasswordHash;
                try
                {
                    // Only a null result or the "UTD" and "NE" codes stamp today's check date on the
                    // page and on the user. Any other result leaves both as they were.
                    if (stat == null || stat == "UTD" || stat == "NE")
                    {
                        // A UTC date formatted as yyyy-MM-dd, so it is the UTC day rather than the
                        // local one.
                        this.LastContentCheck = DateTime.UtcNow.ToString(DateTimes.DateTimeFormat_yyyy_MM_dd);
                        AppConfig.User.LastContentCheck = DateTime.UtcNow;
                        this.User = AppConfig.User;
                        UserManager.Save();
                    }

                }
                catch
                {
                }
                
            }
            catch (Exception)
            {
            }
        }

        protected override void InitialisePage()
        {
            // The signed-in user, the options and the buttons marked IgnoreEvents are joined here.
            View.Company.Text = AppConfig.Provider?.Name;
            View.FirstName.Text = this.User?.FirstName;
            View.LastName.Text = this.User?.LastName;
            View.Email.Text = this.User?.EmailAddress;
            View.TxtEmail.Text = this.User?.EmailAddress;
            View.CbGroup.SelectedText = this.User?.Group;
            View.CbGroup.ApplyItemsSource(new List<VPickerItem> { new VPickerItem { Text = this.User?.Group } });
            View.CbGroup.SelectedIndex = 0;
            View.TxtSecretAns.Text = UserManager.Answer;
            View.ShowScrollbars.IsChecked = this.User?.ShowScrollbars ?? AppConfig.ShowScrollbarsDefault;
            View.RememberAnswers.IsChecked = this.User?.RememberAnswers == true;
            View.ShowScrollbars.CheckedChange = this.ShowScrollbarsChecked;
            View.RememberAnswers.CheckedChange = this.RememberAnswerChecked;
            View.AppVersionLabel.Text = AppConfig.AppVersion;
            View.ChangePasswordBtn.Tapped = e => this.ChangePasswordTapped(null);
            View.ForceSyncBtn.Tapped = e => this.ForceSyncTapped(null);
            View.LogOutBtn.Tapped = e => this.LogOutTapped();
            View.AppRecordingBtn.Tapped = e => this.AppRecordingTapped();
            var strings = AppStrings.Current;
            if (strings != null)
            {
                View.LanguagePicker.ApplyItemsSource(strings.GetTranslationNames().Select(n => new VPickerItem { Text = n }).ToList());
                View.LanguagePicker.SelectedIndex = strings.GetLanguageIndex();
                View.LanguagePicker.SelectionChanged = this.LanguagePicked;
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            // Re-read from stored app meta on every resume, replacing the value set during
            // InitialiseModel.
            this.LastContentCheck = DataManager.Instance.GetAppMeta("LastContentCheck");

        }

        #endregion

        #region Properties
        public AppUser User
        {
            get { return this._User; }
            private set
            {
                SetAndNotify(ref this._User, value);
            }
        }

        public string UploadStatus
        {
            get { return this._UploadStatus; }
            private set
            {
                SetAndNotify(ref this._UploadStatus, value);
            }
        }
        public string LastContentCheck
        {
            get { return this._LastContentCheck; }
            private set
            {
                SetAndNotify(ref this._LastContentCheck, value);
            }
        }

        #endregion
        #region Public Methods

        protected void ShowScrollbarsChecked(VCheckBox cb)
        {
            // The user's choice is stored with the user.
            AppConfig.User.ShowScrollbars = cb.IsChecked;
            AppConfig.User.Upsert();
        }

        /// <summary>
        /// Only an explicit true keeps the answers. The change is saved at once.
        /// </summary>
        public void RememberAnswerChecked(VCheckBox cb)
        {
            //change the last used point in the settings
            AppConfig.User.RememberAnswers = cb.IsChecked == true;
            UserManager.Save();
        }

        public void ChangePasswordTapped(object parameter)
        {
            // The sign-in screen is given the result callback followed by the value 1 and the new
            // password, typed twice here; the current password signs in there.
            // HandleChangePasswordResult runs when it calls back.
            if (string.IsNullOrEmpty(this._View.NewPassword.Text) || this._View.NewPassword.Text != this._View.ConfirmPassword.Text)
            {
                DialogHost.WarningDialog("Change Password", "The new password and its confirmation must match.");
                return;
            }
            AppConfig.Navigation.Navigate(AppView.Login, new object[] { new Action(this.HandleChangePasswordResult), 1, this._View.NewPassword.Text });
        }
        #endregion

        #region UI Behaviours
        public void ForceSyncTapped(object parameter)
        {
            // Checked up front so nothing is queued and no overlay is shown while offline.
            if (!DataManager.Instance.IsConnected)
            {
                DialogHost.InformationDialog("Force Update", "No internet connection.");
                return;
            }
            //Run a mini-sync to push all the user's points to the webservice.
            this.UploadStatus = "Packing outstandings...";
            AppConfig.Navigation.ShowLoading("Uploading...");
            // The upload and the dialogs that follow run on a pool thread. Both the success and
            // the failure path hide the loading overlay.
            ThreadPool.QueueUserWorkItem((o) =>
            {
                try
                {
                    // Failed transfers are due again; the queue runs to its end.
                    Transfer.ResetErrorsToPending();
                    using (var done = new ManualResetEventSlim())
                    {
                        // A sync already running (opening the settings starts one) ends first:
                        // Start calls back only for a run it starts.
                        SpinWait.SpinUntil(() => !TransferWorker.IsRunning);
                        TransferWorker.Start(done.Set, 0, true);
                        done.Wait();
                    }
                    if (TransferWorker.TransfersFailed)
                    {
                        throw new InvalidOperationException(TransferWorker.ErrorMessage);
                    }
                    this.UploadStatus = "Force upload done.";
                    AppConfig.Navigation.HideLoading();

                    string uploadQueuedTxt = "";
                    var queuedCt = DataManager.Instance.CountOutstanding;
                    if (queuedCt > 0)
                    {
                        // N0 adds group separators, so 1234 shows as "1,234" under an English
                        // culture.
                        uploadQueuedTxt = "Note: there are still {0} outstanding bundles in queue.".FormatMe(queuedCt.ToString("N0"));
                    }
                    DialogHost.InformationDialog("Force Update", "Force upload completed. " + uploadQueuedTxt);
                    UserManager.FetchUserSettings();
                }
                catch (Exception ex)
                {
                    this.UploadStatus = "Force upload failed, please try again soon.";
                    AppConfig.Navigation.HideLoading();
                    DialogHost.InformationDialog("Force Update", "Force upload failed, please try again later.");
                }
            });
        }

        #endregion

        #region Private Methods
        private void CheckChangesApplied()
        {
      
        }

        private string FillNull(VLabel a)
        {
            // Blank text becomes the "[NULL]" marker. GendNull turns it back into "".
            return string.IsNullOrWhiteSpace(a.Text) ? "[NULL]" : a.Text;
        }

        private string GendNullCB(VLabel a)
        {
            // "Any" counts as blank.
            return (string.IsNullOrWhiteSpace(a.Text) || a.Text == "Any") ? "[NULL]" : a.Text;
        }

        private string GendNull(VLabel a)
        {
            return a.Text == "[NULL]" ? "" : a.Text;
        }

        private bool HasChanges(VVisualElement a)
        {
            // The secret answer is compared only on whether it is empty, so replacing one answer
            // with another doesn't count as a change. Email is compared case-insensitively, with
            // only the textbox side trimmed.
            return this._User.FirstName != this._View.TxtFirstName.Text ||
                this._User.LastName != this._View.TxtLastName.Text ||
                string.IsNullOrEmpty(UserManager.Answer) != string.IsNullOrEmpty(this._View.TxtSecretAns.Text) ||
                this._User.Email.ToLowerInvariant() != this._View.TxtEmail.Text.Trim().ToLowerInvariant() ||
                this._User.Group != this._View.CbGroup.SelectedText ||
                this._User.AreaOfWork != this._View.CbArea.SelectedText ||
                this._User.JobTitle != this._View.CbJobDesc.SelectedText;
        }

        private void ResetSettings(VTextBox a)
        {
            this.User = UserManager.CurrentUser;
        }

        private bool ChangeEmail(VVisualElement a)
        {
          
            return true;
        }

        private bool CanChangeEmail(VVisualElement a)
        {
            // Email can change only while it holds one of the placeholders "[NULL]" or "NOT SET".
            return this._User != null && (this._User.Email == "[NULL]" || this._User.Email == "NOT SET");
        }

        private bool IsSecretQuestionConfigurable(VVisualElement a)
        {
            // A blank or placeholder answer means no secret question has been set yet.
            return string.IsNullOrWhiteSpace(UserManager.Answer) || UserManager.Answer == "[NULL]" || UserManager.Answer == "NOT SET";
        }

        private bool CanMigrateOldAccount(VVisualElement a)
        {
            // Needs a real email and a non-placeholder answer. Unlike
            // IsSecretQuestionConfigurable, a blank answer still passes here.
            return !this.CanChangeEmail(a) && !(UserManager.Answer == "[NULL]" || UserManager.Answer == "NOT SET");
        }

        private void EditPwdTapped(VTextBox a)
        {
        }

        private bool CanEditPwd(VVisualElement a)
        {
            // Offered only while the password has expired and editing hasn't already started.
            return this._User != null && this.User.PwdExpired && !this._IsPwdEditable;
        }

        private bool CanUpdateDetails(VVisualElement a)
        {
            // Needs edit mode, an unexpired password and a secret question already set. The email
            // check runs last and only when those hold.
            return this._IsEditEnabled && !this.User.PwdExpired && !this.IsSecretQuestionConfigurable(a) &&
               new Func<bool>(() =>
               {
                   //if email is trial, cannot assign new email, hence return true.
                   var model = this.User;
                   // An email unchanged from the stored one passes even if it is a trial address.
                   if (model != null && model.EmailAddress == this._View.TxtEmail.Text)
                   {
                       return true;
                   }

                   return !this._View.TxtEmail.Text.Contains("@trial-exp.example");
               })();
        }

        private bool CanFillSecretAnswer(VVisualElement a)
        {
            return this.IsSecretQuestionConfigurable(a) && this._User != null;
        }

        private void LoadSecretQuestions(VPicker a)
        {
            var list = new List<VPickerItem>();
            if (this.IsSecretQuestionConfigurable(a))
            {
                // With no question set, a blank first entry lets the picker stay empty.
                list.Add(new VPickerItem { Text = "" });
            }

            foreach (var item in SecretQuestions)
            {
                list.Add(new VPickerItem { Text = item.Val });
            }

            a.ApplyItemsSource(list);
        }

        private string ProcessNewQuestionComboValue(VLabel c)
        {
            // Maps the shown question text back to its key in the question list. Text not found
            // there, including "[NULL]", gives "".
            var val = this.GendNull(c);
            foreach (var item in SecretQuestions)
            {
                if (item.Val == val)
                {
                    return item.Key;
                }
            }

            return "";
        }
        #endregion

        #region Response handlers
        private void HandleUpdateEmail(LoginTxResponse r)
        {
            AppConfig.Navigation.HideLoading();

        }

        private void HandleUpdateEmailError(LoginTxResponse r, Exception ex)
        {
            AppConfig.Navigation.HideLoading();
        }

        private void HandleUpdateDetailsResult()
        {

        }

        private void HandleUpdateDetailsError()
        {
            AppConfig.Navigation.HideLoading();
        }

        /// <summary>
        /// The restored hash is saved before the email hash step, so if that step throws, the
        /// restored hash is still persisted.
        /// </summary>
        private void HandleChangePasswordResult()
        {
            //Important to serialise email earlier here so can throw exception
            this.User.PasswordHash = this._OriginalPwd;
            UserManager.Save();
            try
            {
                // The hash uses the trimmed, lower-cased email, so case and surrounding spaces
                // don't change it.
                AppConfig.User.EmailHash = LowerCaseMD5Hash(this.User.EmailAddress.Trim().ToLowerInvariant());
            }
            catch
            {
                DialogHost.WarningDialog("Save User Profile", "Something went wrong, could not save user profile.");
                return;
            }
            AppConfig.Navigation.HideLoading();
        }
        #endregion

        #region Settings Actions
        private SettingsVPage _View => this.View;

        /// <summary>
        /// The signed-in user and the calls that keep it: stored here, refreshed by a content
        /// sync; the secret answer is in its meta data.
        /// </summary>
        private static class UserManager
        {
            public static AppUser CurrentUser => AppConfig.User;

            public static string Answer => AppConfig.User?.MetaData?.FirstOrDefault(k => k.Key == "SecretAnswer")?.Val;

            public static void Save()
            {
                AppConfig.User.Upsert();
            }

            /// <summary>
            /// Asks for the user's content (settings, screens, start screen) to be synced; the
            /// sync runs in the background, so nothing is reported here.
            /// </summary>
            public static string FetchUserSettings()
            {
                TransferScheduler.UserContentSearch(Transfer.PRIORITY_REALTIME);
                TransferWorker.Start(null, Transfer.PRIORITY_REALTIME, true);
                return null;
            }
        }

        private static class DialogHost
        {
            public static void InformationDialog(string title, string message)
            {
                Dialogs.ShowAlert(message, title, "OK");
            }

            public static void WarningDialog(string title, string message)
            {
                Dialogs.ShowAlert(message, title, "OK");
            }
        }

        /// <summary>
        /// The connection, the transfers still to send and the user's stored dates.
        /// </summary>
        private class DataManager
        {
            public static DataManager Instance { get; } = new DataManager();

            public bool IsConnected => AppConfig.DeviceInfo.HasInternetConn(AppConfig.Context);

            public int CountOutstanding => DatabaseManager.Query<Transfer>("select * from Transfer where transferStatus != ?", TransferStatus.Transferred).Count;

            public string GetAppMeta(string name)
            {
                return name == "LastContentCheck" ? AppConfig.User?.LastContentCheck.ToString(DateTimes.DateTimeFormat_yyyy_MM_dd) : null;
            }
        }

        private static class DateTimes
        {
            public const string DateTimeFormat_yyyy_MM_dd = "yyyy-MM-dd";
        }

        /// <summary>
        /// The secret question bank: the keys and texts the service sends in the user's meta data
        /// under "SecretQuestion".
        /// </summary>
        private List<KeyValue> SecretQuestions => (AppConfig.User?.MetaData ?? new List<KeyValue>()).Where(k => k.Key != null && k.Key.StartsWith("SecretQuestion")).ToList();

        private void SetAndNotify<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            field = value;
            // The upload status is shown on the page as it changes.
            if (name == nameof(UploadStatus) && this.Page != null)
            {
                this.Context.QueueOnUiThread(() => this.View.UploadStatus.Text = (object)value as string);
            }
        }

        private static string LowerCaseMD5Hash(string text)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLowerInvariant();
        }

        private void LanguagePicked(VPicker picker)
        {
            AppStrings.Current.SetTranslation(picker.SelectedIndex);
            AppStrings.Current.SaveState(AppStrings.Current.GetLanguage());
            AppConfig.Settings.CurrentTranslation = AppStrings.Current.GetLanguage();
            AppConfig.Settings.Save();
        }

        /// <summary>
        /// Starts recording what the screens do, or stops it and keeps the recording in a file of
        /// the name given beside the button.
        /// </summary>
        private void AppRecordingTapped()
        {
            var recorder = AppConfig.Recorder;
            if (!recorder.Recording)
            {
                recorder.Clear();
                recorder.Recording = true;
                this.View.AppRecordingBtn.Text = "Stop recording";
                return;
            }
            recorder.Recording = false;
            var name = string.IsNullOrWhiteSpace(this.View.AppRecordingName.Text) ? DateTime.Now.ToString("yyyyMMdd-HHmmss") : this.View.AppRecordingName.Text.Trim();
            System.IO.Directory.CreateDirectory(AppConfig.FileSystem.AppRecordingRoot);
            System.IO.File.WriteAllLines(System.IO.Path.Combine(AppConfig.FileSystem.AppRecordingRoot, name + ".txt"), recorder.Entries);
            this.View.AppRecordingBtn.Text = "Start recording";
            DialogHost.InformationDialog("App Recording", "The recording was saved as " + name + ".");
        }

        /// <summary>
        /// Back to the sign-in screen; the user's access key is dropped.
        /// </summary>
        private void LogOutTapped()
        {
            AppSettings.ClearLoginCredentials();
            AppConfig.Navigation.LogOut(null);
        }
        #endregion
    }

    public static class SettingsTextExtensions
    {
        /// <summary>
        /// The text with its {0}, {1}... filled in.
        /// </summary>
        public static string FormatMe(this string format, params object[] args)
        {
            return string.Format(format, args);
        }
    }
}
