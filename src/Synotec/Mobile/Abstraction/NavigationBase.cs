using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Synotec.Common;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile.Models;
using Synotec.Mobile.Presenters;
using Synotec.Mobile.UI;
using TorriTia.Core.Model.Condition;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Mobile.Workers;
using System.Net.Http;
using System.Net.Http.Headers;
using System.IO;
using System.Threading.Tasks;

namespace Synotec.Mobile.Abstraction
{
    /// <summary>
    /// Protected class.
    /// Use NavigationManager to access our Navigation system.
    /// Use PatrolNavigation or FormNavigation for specific 
    /// </summary>
    public abstract partial class NavigationBase
    {
        /// <summary>
        /// Pending redirect set by SetRedirectOnPop; RedirectOnPop uses it once and then clears it.
        /// </summary>
        private AppView? redirectView;
        private object[] redirectParameters;
        private EvaluationContext conditionContext;

        protected NavigationBase()
        {
            // Both collections exist from construction, so RegisterView and CurrentPresenter never
            // see null.
            ViewMap = new List<ViewMapping>();
            ScreenStack = new Stack<NavigationAction>();
        }

        /// <summary>
        /// List of ViewMappings added through Views
        /// </summary>
        public List<ViewMapping> ViewMap { get; private set; }

        /// <summary>
        /// The current view the user is operating in
        /// </summary>
        public virtual object CurrentView { get; set; }

        /// <summary>
        /// Current presenter object being used in the CurrentView(if any) 
        /// </summary>
        public IPagePresenter CurrentPresenter
        {
            get
            {
                // Null when no screen is on the stack. Members below that use CurrentPresenter
                // without a check assume at least one screen has been pushed.
                return ScreenStack.Count > 0 ? ScreenStack.Peek().Presenter : null;
            }
        }

        /// <summary>
        /// Access the current view as a Visual His Page object.
        /// </summary>
        public VPage CurrentVView
        {
            get
            {
                // The "as" cast gives null when CurrentView is not a VPage.
                var view = CurrentView as VPage;
                return view;
            }
        }

		// a flag to limit popping back back in force scenerios before the external result has come back
		public bool IsWaitingOnExternalResult { get; set; } = false;

	    public int LastScrollY { get; set; }

        /// <summary>
        /// Register a view that will be used in our navigation.
        /// Typically called by a consumer of this library.
        /// </summary>
        public void RegisterView(AppView view, Type viewType, Type presenterType = null)
        {
            // Removing before adding keeps at most one mapping per AppView, so registering a view
            // again replaces its types.
            ViewMap.RemoveAll(v => v.AppView == view);
            ViewMap.Add(new ViewMapping { AppView = view, ViewType = viewType, PresenterType = presenterType });
        }

        /// <summary>
        /// Keep track of our nav states as we navigate thru
        /// our app.
        /// </summary>
        protected Stack<NavigationAction> ScreenStack { get; set; }

        /// <summary>
        /// Start the application.  We should have all our views registered.
        /// </summary>
        /// <param name="parameters"></param>
        public void Start(object[] parameters)
        {
            // Starts with the login steps enabled, as a new user unless one is signed in.
            OpenStartScreen(AppConfig.User == null, true, context, parameters);
		}

        public void Navigate(AppView toView, object[] parameters, Action<bool> result = null)
        {
            var mapping = PrepareNavigate(toView, parameters);

            if (mapping == null) return;

            // Now, lets display our screen.
            if (mapping.ViewType != null)
            {
                // A mapping with a view type is shown in the app. One registered with a null type
                // goes to the platform through NavExternal.
                NavInternal(mapping, parameters, result);
            }
            else
            {
                NavExternal(toView, parameters, result);
            }

        }

        protected abstract void NavInternal(ViewMapping mapping, object[] parameters, Action<bool> result);

        protected abstract void NavExternal(AppView toView, object[] parameters, Action<bool> result);

        public ViewMapping PrepareNavigate(AppView toView, object[] parameters)
        {
            // Get the mapping for this AppView
            var mapping = ViewMap.FirstOrDefault(v => v.AppView == toView);

            // Sanity check;
            if (mapping == null)
            {
                // Throw an exception here.   We have an invalid screen mapping.
                SystemMessages.AddWarning(LocalizationKeys.ViewMissing.GetString());
                // The warning is queued before the throw, so the user still sees it if a caller
                // catches the exception.
                throw new Exception("View is not registered");
            }

            // Parameters and Callback  
            if (CurrentPresenter != null)
                CurrentPresenter.NavParameters = parameters;

            // NavParameters goes to the presenter on top of the stack, which is the screen being
            // left, not the target view.
            return mapping;
        }

        public abstract string OpenNewEmail(string toAddress);
        public abstract string OpenNewSMS(string toNumber);
        public abstract string OpenWeb(string webAddress);
        public abstract string OpenDialer(string phoneNumber);
        public abstract void LaunchAppForReturn(string url);

        /// <summary>
        /// Only one redirect is held; a second call replaces the first.
        /// </summary>
        public void SetRedirectOnPop(AppView toView, object[] parameters) {
            redirectView = toView;
            redirectParameters = parameters;
        }

        public void RedirectOnPop()
        {

            //If we have a RedirectView navigate to it.
            if (redirectView == null) return;

            // Both fields are cleared before navigating, so a GoBack during this navigation cannot
            // run the same redirect again.
            var toView = redirectView.Value;
            var parameters = redirectParameters;
            redirectView = null;
            redirectParameters = null;

            Navigate(toView, parameters);
        }

        public virtual void GoBack()
        {
            // With an empty stack, nothing is exited and no pending redirect runs.
            if (ScreenStack.Count == 0) return;

            var action = ScreenStack.Pop();
            // The screen is popped and exited before any redirect, so the redirect target opens
            // once the old screen is gone.
            action.Exit();

            RedirectOnPop();
        }

        public virtual void LogOut(string alertMessage)
        {
            while (ScreenStack.Count > 0)
            {
                // Every presenter gets ExitScreen, top of the stack first, before the login screen
                // is shown.
                ScreenStack.Pop().Exit();
            }

            // A null, empty or whitespace message adds no warning.
            if (!string.IsNullOrWhiteSpace(alertMessage))
                SystemMessages.AddWarning(alertMessage);

            // Signed out: the next start or reset opens the sign-in screen.
            AppConfig.SetUser(null);
            Navigate(AppView.Login, DefaultParameters);
        }

        private EvaluationContext ConditionContext
        {
            get { return conditionContext; }
        }

        /// <summary>
        /// On a form, result gets the continue flag when the entry is presented and null when it is
        /// cancelled. On a task, a screen or an address handed to the system, it gets the flag once
        /// the screen is opened. The early returns never call result.
        /// </summary>
        public void NavigateInteractionAsync(ScreenDesignInteraction interaction, string title, Action<string> result)
        {
            // ensure the interaction has a screen, entry, task or address to go to (a dialog may
            // use the form that is showing); a screen is named in InteractScreen, its key value
            // then in InteractValue, else the screen in InteractValue
            var screenValue = string.IsNullOrWhiteSpace(interaction.InteractScreen) ? interaction.InteractValue : interaction.InteractScreen;
            if (interaction.InteractionType != InteractionType.Dialog && string.IsNullOrWhiteSpace(interaction.InteractionType == InteractionType.OpenScreen ? screenValue : interaction.InteractValue)) return;

            // get our continueflag
            var continueFlag = GetContinueFlag(interaction, title);

            switch (interaction.InteractionType)
            {
                case InteractionType.OpenScreen:
                case InteractionType.OpenEntry:
                case InteractionType.Dialog:
                    {
                        // An entry is opened as it is saved; a screen key opens its screen (a
                        // form opens a new entry with the current screen's row values). A dialog
                        // without a key of its own uses the form of the current presenter.
                        FormEntry entry = null;
                        List<KeyValue> fieldParams = null;
                        Guid key;
                        Guid.TryParse(interaction.InteractionType == InteractionType.OpenEntry ? interaction.InteractValue : screenValue, out key);
                        if (interaction.InteractionType == InteractionType.OpenEntry)
                        {
                            entry = FormEntry.Get(key);
                            // An unknown entry ends the interaction without calling result.
                            if (entry == null) return;
                        }
                        else
                        {
                            // get our screen
                            var screen = key != Guid.Empty ? Screen.GetLatest<Screen>(key) : null;
                            var formScreen = screen == null ? (CurrentPresenter?.CurrentEntry as FormEntry)?.FormScreen
                                           : screen.AppView == AppView.Form ? screen.To<FormScreen>() : null;

                            // a screen that is not a form (or a built-in one) is shown for the key
                            // value; no key, or an unknown one, ends the interaction without calling result.
                            if (formScreen == null)
                            {
                                if (key != Guid.Empty && OpenScreen(key, screenValue == interaction.InteractValue ? null : interaction.InteractValue) == null)
                                    result(continueFlag);
                                return;
                            }

                            // setup our entry
                            entry = FormEntry.New(formScreen.ProviderId, formScreen);
                            fieldParams = CurrentPresenter?.Data as List<KeyValue>;
                        }

                        // create our presneter

                        var formPR = new FormPR(new FormPRParams(entry.FormScreen, AppView.Form, interaction.InteractionType == InteractionType.Dialog ? interaction : null) { FieldParams = fieldParams });
                        formPR.EntryPresented += (id) =>
                        {
                            result(continueFlag);
                        };
                        formPR.EntryCancelled += () =>
                        {
                            result(null);
                        };
                        formPR.ActiveEntry = entry;

                        int screenIndex = -1;

                        // if this is a dialog, start it at its first page so it works like a
                        // normal dialog does
                        if (interaction.InteractionType == InteractionType.Dialog)
                        {
                            screenIndex = 0;
                        }

                        formPR.ResumeEditing(screenIndex, false, interaction.InteractionType == InteractionType.Dialog);
                        break;
                    }
                case InteractionType.OpenTask:
                    {
                        Guid taskId;
                        if (!Guid.TryParse(interaction.InteractValue, out taskId) || Models.Task.Get(taskId) == null) return;

                        // handle our back navigation
                        Navigate(AppView.TaskDetail, new object[] { taskId });
                        result(continueFlag);

                        break;
                    }
                case InteractionType.Dialer:
                    OpenDialer(interaction.InteractValue);
                    result(continueFlag);
                    break;
                case InteractionType.OpenWeb:
                    OpenWeb(interaction.InteractValue);
                    result(continueFlag);
                    break;
                case InteractionType.OpenURLInApp:
                    Navigate(AppView.WebDisplay, new object[] { interaction.InteractValue });
                    result(continueFlag);
                    break;
                case InteractionType.ShowMapCoords:
                    {
                        // the position "lat lon"; text that holds none opens nothing
                        var position = new GeoPosition(interaction.InteractValue);
                        if (double.IsNaN(position.Latitude) || double.IsNaN(position.Longitude)) return;
                        Navigate(AppView.MapDisplay, new object[] { new MapDisplayParameters { Points = new List<GeoPosition> { position }, ScreenTitle = title } });
                        result(continueFlag);
                        break;
                    }
                case InteractionType.ShowMapAddress:
                    // the address is looked up; one not found opens nothing
                    AppConfig.Geo?.Geocode(context, interaction.InteractValue, found =>
                    {
                        if (found == null || found.Count == 0) return;
                        Navigate(AppView.MapDisplay, new object[] { new MapDisplayParameters { Points = found, ScreenTitle = title } });
                        result(continueFlag);
                    });
                    break;
                case InteractionType.CreateSMS:
                    OpenNewSMS(interaction.InteractValue);
                    result(continueFlag);
                    break;
                case InteractionType.CreateEmail:
                    OpenNewEmail(interaction.InteractValue);
                    result(continueFlag);
                    break;
                case InteractionType.OpenDoc:
                    OpenDocAsync(interaction.InteractValue, result);
                    break;
                case InteractionType.PrintFormEntry:
                    {
                        Guid entryId;
                        if (!Guid.TryParse(interaction.InteractValue, out entryId)) return;
                        PrintFormEntry(entryId);
                        result(continueFlag);
                        break;
                    }
            }

        }

        private string GetContinueFlag(ScreenDesignInteraction interaction, string title)
        {
            // A null, empty or whitespace ReloadDatanames falls back to the title.
            return (string.IsNullOrWhiteSpace(interaction.ReloadDatanames) ? title : interaction.ReloadDatanames);
        }

        /// <summary>
        /// Any link that is too short, has no marker or has an unreadable payload only resets to
        /// launch. Otherwise, at most one launch rule is added before the reset.
        /// </summary>
        public void HandleIncomingAppLink(string url)
        {
			// ensure we have enough to work with
			if (url.Length < 24) {
				ResetToLaunch();
				return;
			}

			// laucn rule handling
			var markerIndex = url.IndexOf(".formdesigner/", StringComparison.OrdinalIgnoreCase);
			if (markerIndex < 0) {
				ResetToLaunch();
				return;
			}
			// Decoding starts just past the 14-character marker. If the marker starts at index 10,
			// the payload starts at index 24.
			var ext = markerIndex + ".formdesigner/".Length;
			var enc = url.Substring(ext);
			var dec = Uri.UnescapeDataString(enc);
			// A payload that is not valid base64 only resets to launch.
			byte[] bytes;
			try {
				bytes = Convert.FromBase64String(dec);
			} catch (FormatException) {
				ResetToLaunch();
				return;
			}
			// Encoding.Unicode is UTF-16 little-endian, so the payload must have been encoded that
			// way.
			var decUrl = System.Text.Encoding.Unicode.GetString(bytes);
		    // Empty segments are dropped, so "a//b/" counts as two segments.
		    var urlBits = decUrl.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);

			// The segment count picks the route. Inserting at index 0 puts the new rule ahead of
			// every existing rule. Five or more segments add no rule.
			switch (urlBits.Count()) {
				case 1:  // default                    
					LaunchRoutingRules.Insert(0, new LaunchRuleData { IncomingValue = urlBits[0], InteractValue = "*", InteractTarget = AppView.IconBoard.ToString() });
					break;
				case 2:  // base url
					LaunchRoutingRules.Insert(0, new LaunchRuleData { IncomingValue = urlBits[0], InteractValue = urlBits[1], InteractTarget = AppView.Mapping.ToString() });
					break;
				case 3:  // single screen	
					LaunchRoutingRules.Insert(0, new LaunchRuleData { IncomingValue = urlBits[0], InteractValue = urlBits[1] + "/" + urlBits[2], InteractTarget = AppView.Listing.ToString() });
					break;
				case 4:  // collection screen
					LaunchRoutingRules.Insert(0, new LaunchRuleData { IncomingValue = urlBits[0], InteractValue = urlBits[1] + "/" + urlBits[2] + "/" + urlBits[3], InteractTarget = AppView.Form.ToString() });
					break;
				default:
					break;
			}
			
		    ResetToLaunch();

		}

		public bool OpenLaunchScreen(string url) {
			return true;
		}


		public void OpenStartScreen(bool isNewUser, bool runLoginBits, IContext context, object[] parameters) {
	        // The context is populated first because every check below reads it.
	        populateContext(context);

			// are we configured?
			var projectsInstalled = Provider.Get() != null;
			// With no provider installed, the sign-in screen (which sets one up) is shown before
			// any launch value or login is looked at.
			if (!projectsInstalled) {
				Navigate(AppView.Login, parameters);
				return;
			}			

			// continue where we left off?
			string launch = null;
			AppConfig.GlobalValues?.TryGetValue(LaunchAppKey, out launch);
			// A stored launch value is removed, so it applies to one start only. When present, the
			// start screen opens without the login steps.
			if (!string.IsNullOrEmpty(launch)) {
                AppConfig.GlobalValues.Remove(LaunchAppKey);
                AppConfig.GlobalValues.Save();
                launch = "*";

				if (launch == "*" && AppConfig.User != null) {
					OpenUserStartScreen(parameters);
					return;
				}
			}			

			// is this a new user?
			if (isNewUser) {
				Navigate(AppView.Login, parameters);
				return;
			}			

			// everything is setup and we have data - display.
			OpenUserStartScreen(parameters);
		}


        /// <summary>
        /// Returns null once the entry is opened, otherwise an error text. Each failure is also
        /// queued in SystemMessages.
        /// </summary>
        public string OpenEntry(Guid entryId)
        {
            var entry = FormEntry.Get(entryId);
            if (entry == null)
            {
                SystemMessages.AddError(LocalizationKeys.UnableToOpenEntry.GetString());
                return "Unable to open entry";
            }

            // An entry whose form is no longer here cannot be shown.
            if (entry.FormScreen == null)
            {
                SystemMessages.AddWarning(LocalizationKeys.CannotView.GetString());
                return LocalizationKeys.CannotView.GetString();
            }

            var formPR = new FormPR(new FormPRParams(entry.FormScreen, AppView.Form, null));
            // A task activity's entry, once completed, is the activity's outcome (as in OpenForm).
            var activity = entry.TaskId != Guid.Empty ? TaskActivity.Get(entry.TaskId, entry.ActivitySeqNo) : null;
            formPR.EntryCompleted += () =>
            {
                CompleteActivity(activity, entry.Id);
            };
            formPR.ActiveEntry = entry;
            formPR.ResumeEditing(-1, false, false);

            return null;
        }

        public string PrintFormEntry(Guid entryId)
        {
            // The print screen fills the form's printing template from the entry's answers.
            Navigate(AppView.FormEntryPrint, new object[] { entryId });
            return null;
        }

        /// <summary>
        /// The entry is reset only once the new presenter reports EntryPresented. Its data is
        /// cleared and stored before editing resumes, so the store holds the blank state.
        /// </summary>
        private void RestartEntry(FormEntry entry)
        {
            var formPR = new FormPR(new FormPRParams(entry.FormScreen, AppView.Form, null));
            // A task activity's entry, once completed, is the activity's outcome (as in OpenEntry).
            var activity = entry.TaskId != Guid.Empty ? TaskActivity.Get(entry.TaskId, entry.ActivitySeqNo) : null;
            formPR.EntryCompleted += () => CompleteActivity(activity, entry.Id);
            formPR.EntryPresented += (key) =>
            {
                if (File.Exists(entry.InstanceXmlPath))
                    File.Delete(entry.InstanceXmlPath);
                entry.StepsJsv = null;
                entry.ResultJsv = null;
                formPR.ActiveEntry = entry;
                entry.Save();
                formPR.ResumeEditing(-1, false, false);
            };
            formPR.StartEntry();
        }

        public void ShowFormEntryConfirmDeleteDialog(FormEntry entry)
        {
            var options = new List<KeyValuePair<string, Action>>();
            // The cancel option has a null action, so choosing it does nothing.
            options.Add(new KeyValuePair<string, Action>(LocalizationKeys.CancelLabel.GetString(), null));

            options.Add(new KeyValuePair<string, Action>(LocalizationKeys.Start.GetString(), new Action(() => RestartEntry(entry))));

            ShowDialog(LocalizationKeys.ConfirmDeletionTitle.GetString(), options, -1, false);
        }

        public string OpenTask(Guid taskId)
        {
            var task = Models.Task.Get(taskId);
            if (task == null)
            {
                SystemMessages.AddError(LocalizationKeys.UnableToOpenTask.GetString());
                return "Unable to open task";
            }

            // handle our back navigation

            Navigate(AppView.TaskDetail, new object[] { taskId });

            return null;
        }

        public string OpenScreen(Guid screenKey, string keyValue)
        {
            // The built-in history and drafts screens are the app's own pages.
            if (screenKey == CommonConstants.SCREEN_ENTRY_HISTORY || screenKey == CommonConstants.SCREEN_ENTRY_DRAFTS)
            {
                Navigate(screenKey == CommonConstants.SCREEN_ENTRY_HISTORY ? AppView.History : AppView.SavedEntries, new object[0]);
                return null;
            }
            var screen = Screen.GetLatest<Screen>(screenKey);
            if (screen == null)
            {
                SystemMessages.AddError(LocalizationKeys.UnableToOpenScreen.GetString());
                return "Unable to open screen";
            }

            // A form screen with the id of one of its entries opens that entry; otherwise a form
            // opens a new entry.
            if (screen.AppView == AppView.Form)
            {
                Guid entryId;
                if (Guid.TryParse(keyValue, out entryId))
                {
                    var related = FormEntry.Get(entryId);
                    if (related == null || related.ScreenKey != screen.ScreenKey)
                    {
                        SystemMessages.AddError(LocalizationKeys.UnableToOpenScreen.GetString());
                        return "Unable to open screen";
                    }
                    OpenRelatedEntry(entryId);
                    return null;
                }
                return OpenForm(screenKey, null);
            }

            // Any other screen is shown with the key value it is opened for.
            Navigate(screen.AppView, new object[] { screen.Id, keyValue });

            return null;
        }

        /// <summary>
        /// A task activity's completed entry is its outcome, and the activity is done.
        /// </summary>
        private static void CompleteActivity(TaskActivity activity, Guid entryId)
        {
            if (activity == null) return;
            activity.OutcomeId = entryId;
            activity.Completed = true;
            activity.CompletedDate = DateTime.Now;
            TaskManager.SaveTaskActivity(activity);
        }

        private void OpenRelatedEntry(Guid entryId)
        {
            OpenEntry(entryId);
        }

        private void OnInteractionCompleted(Guid entryId)
        {
        }

        public string OpenForm(Guid screenKey, List<KeyValue> fieldParams, TaskActivity activity = null)
        {
            // get our screen and form definitions
            var screen = Screen.GetLatest<Screen>(screenKey);
            if (screen == null) return GENERIC_ERROR;
            var definition = screen.AppView == AppView.Form ? screen.To<FormScreen>() : null;
            if (definition == null) return GENERIC_ERROR;

            // setup our entry
            var entry = FormEntry.New(definition.ProviderId, definition);
            // A task activity's form is the activity's entry.
            if (activity != null) { entry.TaskId = activity.TaskId; entry.ActivitySeqNo = activity.SeqNo; }

            // create our presenter; the form fills its fields from the parameters by their
            // data names
            var insertData = new FormPRParams(definition, AppView.Form, null);
            insertData.FieldParams = fieldParams;

            var formPR = new FormPR(insertData);
            // Once the entry is completed, the app moves to SavedEntries and hands over the
            // entry's id.
            formPR.EntryCompleted += () =>
            {
                CompleteActivity(activity, entry.Id);
                this.Navigate(AppView.SavedEntries, new object[] { entry.Id });
            };
            formPR.ActiveEntry = entry;
            formPR.ResumeEditing(-1, false, false);

            return null;
        }

		public void OpenFileAsync(string filePath, Action<string> result) {
            // Passes an empty Guid and the first TransferType.
            OpenFileAsync(filePath, new Guid(), default(TransferType), result);
        }

        public void OpenFileAsync(string filePath, Guid relatedId, TransferType type, Action<string> result)
        {
            // make sure we have a place to save it
            var outPath = Path.Combine(AppConfig.FileSystem.TempFilesRoot ?? Path.GetTempPath(), "Downloads");
            Directory.CreateDirectory(outPath);
            // For "/files/report.pdf", the request goes to ApiServiceUrl plus that path and the file
            // is saved as "report.pdf" in the temp folder.
            var outFile = Path.Combine(outPath, Path.GetFileName(filePath));
            var http = new HttpClient();
			// The form content is built on the calling thread; only the request runs on the worker
			// task.
			var content = new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("AccessKey", AppSettings.AuthenticationGUID ?? ""), new KeyValuePair<string, string>("Id", relatedId.ToString()) });

            System.Threading.Tasks.Task.Factory.StartNew(() => {
                var response = http.PostAsync(AppConfig.Settings.ApiServiceUrl + filePath, content);
                // Waiting on Result blocks the worker task, not the caller. On success, result is
                // not called and the file is opened instead.
                if (response.Result.StatusCode == HttpStatusCode.OK)
                {                    
                    // FileMode.Create overwrites a file of the same name left by an earlier
                    // download.
                    using (var fs = File.Open(outFile, FileMode.Create))
                    {
                        response.Result.Content.ReadAsStreamAsync().Result.CopyTo(fs);
                        fs.Close();
                    }

                    OpenWeb(outFile);
                }
                else
                {
                    result(LocalizationKeys.AppArtifactNotFound.GetString());
                    SystemMessages.AddError(response.Result.StatusCode.ToString() + ": " + response.Result.ReasonPhrase);
                }
            });
        }

        public void OpenDocAsync(string docId, Action<string> result)
        {

            var uri = "/mobile/v2/files"
                        + "/" + TransferType.DocFile + "/"
                        + docId;

            OpenFileAsync(uri, result);
        }



        #region Demo Stuff...
        private void StartDemo()
        {
            var task = new System.Threading.Tasks.Task(RunDemo);
            task.Start();
        }

        private void DemoLogin()
        {
            var pass = false;

            try
            {
                // The demo signs in on the sign-in screen with the demo user; it is allowed only
                // where the styles allow it.
                if (AppConfig.Styles != null && AppConfig.Styles.DemoAllowed)
                {
                    pass = true;
                    // The sign-in screen is opened as the demo's start.
                    // The return skips the failure messages.
                    Navigate(AppView.Login, DefaultParameters);
                    return;
                }
            }
            catch (WebException ex)
            {
                // A WebException adds a warning with its message. Either catch then falls through
                // to the failure messages below.
                SystemMessages.AddWarning(LocalizationKeys.AppServiceError, ex.Message);
            }
            catch (Exception ex)
            {
                SystemMessages.AddError(ex);
            }

            // pass stays false when the login failed or threw.
            if (!pass)
            {
                SystemMessages.AddError(LocalizationKeys.ProblemDemoPage);
                SystemMessages.AddWarning(LocalizationKeys.TryAgain);
            }

        }

        private void RunDemo()
        {

        }
        #endregion
    }
}
