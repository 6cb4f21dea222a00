using System;
using System.Collections.Generic;
using System.Linq;
using Synotec.Mobile.UI;
using Synotec.Mobile.Sync;
using System.Windows;
using Synotec.Mobile.Models;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Mobile.JSON;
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
            try
            {
                this.User = UserManager.CurrentUser;
                MainPR.Instance.ShowLoading("Checking for latest settings...");
                string stat = UserManager.FetchUserSettings();
                MainPR.Instance.HideLoading();
                // Taken after the fetch, so it holds whatever the fetch left on the user. The
                // update check and the password-change handler read from this snapshot.
                this._OriginalPwd = this.User.PasswordHash;
                try
                {
                    // Only a null result or the "UTD" and "NE" codes stamp today's check date and
                    // copy the current content version onto the user. Any other result leaves both
                    // as they were.
                    if (stat == null || stat == "UTD" || stat == "NE")
                    {
                        // A UTC date formatted with DateTimeFormat_yyyy_MM_dd, so it is the UTC
                        // day rather than the local one.
                        this.LastContentCheck = DateTime.UtcNow.ToString(DateTimes.DateTimeFormat_yyyy_MM_dd);
                        UserManager.CurrentUser.ContentVersion = UserManager.CurrentContentVersion;
                        this.CurrentDataContext = UserManager.CurrentUser;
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
            // IsChecked is nullable. The setting stores it as is, but the next line reads .Value,
            // so it expects a set value.
            GeneralAppSettings.UseFixedScrollBarTheme = cb.IsChecked;
            _MainPR.View.HoverTheme = (cb.IsChecked.Value) ? AppTheming.FixedScrollBarTheme : AppTheming.MobileScrollBarTheme;
        }

        /// <summary>
        /// Only an explicit true stores the current PointID. False or null clears it to 0. The
        /// change is saved at once.
        /// </summary>
        public void RememberAnswerChecked(VCheckBox cb)
        {
            //change the last used point in the settings
            UserManager.CurrentUser.LastUsedPoint = cb.IsChecked == true ? GeneralAppSettings.PointID : 0;
            UserManager.Save();
        }

        public void ChangePasswordTapped(object parameter)
        {
            // LoginPR is given the result callback followed by the value 1.
            // HandleChangePasswordResult runs when it calls back.
            MainPR.Instance.LaunchModal<LoginPR>(new object[] { new Action(this.HandleChangePasswordResult), 1 });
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
            MainPR.Instance.ShowLoading("Uploading...");
            // The upload and the dialogs that follow run on a pool thread. Both the success and
            // the failure path hide the loading overlay.
            ThreadPool.QueueUserWorkItem((o) =>
            {
                try
                {
                    this._MainPR.SyncManager.PackAndUploadDataAsync(true, true);
                    this.UploadStatus = "Force upload done.";
                    MainPR.Instance.HideLoading();
                    //Also update the appmeta for point state and tags that are not on server-side. 
                    if (this._AppMeta != null)
                    {
                        // Each stored tag has its pending edit pushed, then the collection is
                        // written back so the saved meta matches.
                        var tags = CollectionUtils.ToCollection<MetaPointTag>(this._AppMeta.Value);
                        foreach (var item in tags)
                        {
                            item.PushTagEdit();
                        }
                        this._AppMeta.Value = JSONUtils.Serialise<ICollection<MetaPointTag>>(tags);
                        this._AppMeta.Save();
                    }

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
                    MainPR.Instance.HideLoading();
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
                this._User.Group != this._View.CbGroup.Text ||
                this._User.AreaOfWork != this._View.CbArea.Text ||
                this._User.JobTitle != this._View.CbJobDesc.Text;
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
                   var model = File.ReadFromString<RegisterUserTxModel>(this._OriginalPwd);
                   // An email unchanged from the one parsed from the snapshot passes even if it is
                   // a trial address.
                   if (model != null && model.Email == this._View.TxtEmail.Text)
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

            foreach (var item in LoginConstants.SEC_QUES_BANK)
            {
                list.Add(new VPickerItem { Text = item.Item2 });
            }

            a.ApplyItemsSource(list);
        }

        private string ProcessNewQuestionComboValue(VLabel c)
        {
            // Maps the shown question text back to its key in SEC_QUES_BANK. Text not found in the
            // bank, including "[NULL]", gives "".
            var val = this.GendNull(c);
            foreach (var item in LoginConstants.SEC_QUES_BANK)
            {
                if (item.Item2 == val)
                {
                    return item.Item1;
                }
            }

            return "";
        }
        #endregion

        #region Response handlers
        private void HandleUpdateEmail(LoginTxResponse r)
        {
            MainPR.Instance.HideLoading();

        }

        private void HandleUpdateEmailError(LoginTxResponse r, Exception ex)
        {
            MainPR.Instance.HideLoading();
        }

        private void HandleUpdateDetailsResult()
        {

        }

        private void HandleUpdateDetailsError()
        {
            MainPR.Instance.HideLoading();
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
                UserManager.CurrentUser.EmailHash = CryptoUtils.LowerCaseMD5Hash(File.ReadFromString<RegisterUserTxModel>(this._OriginalPwd).Email.Trim().ToLowerInvariant());
            }
            catch
            {
                DialogHost.WarningDialog("Save User Profile", "Something went wrong, could not save user profile.");
                return;
            }
            MainPR.Instance.HideLoading();
        }
        #endregion
    }
    
}
