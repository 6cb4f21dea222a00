using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Synotec.Common;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Common.ServiceModel.Services;
using Synotec.Common.ServiceModel.Tasks;
using Synotec.Common.ServiceModel.Users;
using Synotec.Mobile.DataAccess;
using Synotec.Mobile.Models;
using Synotec.Mobile.Presenters;
using Synotec.Mobile.UI;
using TorriTia.Core.Model.Condition;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Mobile.Views;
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
        public void RegisterView(AppView view, Type viewType)
        {
            // Removing before adding keeps at most one mapping per AppView, so registering a view
            // again replaces its type.
            ViewMap.RemoveAll(v => v.AppView == view);
            ViewMap.Add(new ViewMapping { AppView = view, ViewType = viewType });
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
            // Starts as an existing user with the login steps enabled.
            OpenStartScreen(false, true, context, parameters);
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

            Navigate(AppView.LoginScreen, DefaultParameters);
        }

        private EvaluationContext ConditionContext
        {
            get { return conditionContext; }
        }

        /// <summary>
        /// On a form, result gets the continue flag when the entry is presented and null when it is
        /// cancelled. On a task, it gets the flag when the task completes. The early returns never
        /// call result.
        /// </summary>
        public void NavigateInteractionAsync(ScreenDesignInteraction interaction, string title, Action<string> result)
        {
            // ensure the interaction has a screen to display

            if ((interaction.Type == InteractionMode.View || interaction.Type == InteractionMode.Edit || interaction.Type == InteractionMode.Add) 
                && interaction.ScreenKey == new Guid()) return;

            // ensure the interaction has a task to do that type with
            if (interaction.Type == InteractionMode.TaskStart && interaction.TaskKey == new Guid()) return;

            // get our continueflag and screenkey
            var continueFlag = GetContinueFlag(interaction, title);

            switch (interaction.Type)
            {
                case InteractionMode.View:
                case InteractionMode.Edit:
                case InteractionMode.Add:
                case InteractionMode.Dialog:
                    {
                        // An empty ScreenKey gets here only for Dialog. In that case
                        // CurrentPresenter must be an IFormPresenter, and its screen id is used.
                        var screenKey = interaction.ScreenKey == new Guid() ? ((IFormPresenter)CurrentPresenter).Definition.Screen.Id : interaction.ScreenKey;

                        // get our screen and push it onto our queue
                        var screen = screenKey == new Guid() ? CurrentPresenter.CurrentPage.Screens[0] : context.Designer.GetScreen(screenKey);

                        // An unknown screen key ends the interaction without calling result.
                        if (screen == null) return;

                        // setup our entry
                        var entry = new FormEntry(screen, true);
                        entry.PopulateHiddenFields();

                        // if doing an edit, populate the entry on this screen
                        if (interaction.Type == InteractionMode.Edit)
                        {
                            entry.Populate(CurrentPresenter.Data);
                        }
                        else if (interaction.Type == InteractionMode.Add)
                        {
                            entry.Populate(CurrentPresenter.Data, false, false);
                        }

                        // create our presneter

                        var formPR = new FormPR(new FormPRParams(entry.Definition, interaction.CustomScreenAction == null ? AppView.FormEntry : AppView.Dialog, interaction.CustomScreenAction));
                        formPR.EntryPresented += (key) =>
                        {
                            result(continueFlag);
                        };
                        formPR.EntryCancelled += () =>
                        {
                            result(null);
                        };
                        formPR.ActiveEntry = entry;

                        int screenIndex = -1;

                        // if this is a dialog and we're adding having just 1 screen,
                        // do a validation so it works like a normal dialog does
                        if (interaction.Type == InteractionMode.Dialog && interaction.ScreenKey == new Guid() &&
                            entry.NextTopLevelScreen == -1)
                        {
                            screenIndex = 0;
                        }

                        formPR.ResumeEditing(screenIndex, false, true);
                        break;
                    }
                case InteractionMode.TaskStart:
                    {
                        var task = context.Definitions.GetTaskDefinition(interaction.TaskKey);
                        if (task == null) return;

                        // Unlike OpenTask, no current entry is passed to the task.
                        var mapping = new TaskMapping(context.TaskFactory, task, null, CurrentPresenter.Data.Copy());
                        mapping.TaskCompleted += new EventHandler((s, e) =>
                        {
                            result(continueFlag);
                        });

                        // handle our back navigation
                        Navigate(AppView.TaskRunner, new object[] { mapping });

                        break;
                    }
            }

        }

        private string GetContinueFlag(ScreenDesignInteraction interaction, string title)
        {
            // A null, empty or whitespace ContinueFlag falls back to the title.
            return (string.IsNullOrWhiteSpace(interaction.ContinueFlag) ? title : interaction.ContinueFlag);
        }

        /// <summary>
        /// Any link that is too short, or has no marker, only resets to launch. Otherwise, at most
        /// one launch rule is added before the reset.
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
			var dec = Utilities.UrlDeEncode(enc);
			// A payload that is not valid base64 makes Convert.FromBase64String throw
			// FormatException, so ResetToLaunch is not reached.
			var bytes = Convert.FromBase64String(dec);
			// Encoding.Unicode is UTF-16 little-endian, so the payload must have been encoded that
			// way.
			var decUrl = System.Text.Encoding.Unicode.GetString(bytes);
		    // Empty segments are dropped, so "a//b/" counts as two segments.
		    var urlBits = decUrl.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);

			// The segment count picks the route. Inserting at index 0 puts the new rule ahead of
			// every existing rule. Five or more segments add no rule.
			switch (urlBits.Count()) {
				case 1:  // default                    
					context.Definitions.LaunchRoutingRules.Insert(0, new LaunchRuleData { MatchTypePipe = urlBits[0], MatchValuePipe = "*", RouteTo = AppView.FormsList });
					break;
				case 2:  // base url
					context.Definitions.LaunchRoutingRules.Insert(0, new LaunchRuleData { MatchTypePipe = urlBits[0], MatchValuePipe = urlBits[1], RouteTo = AppView.LocationList });
					break;
				case 3:  // single screen	
					context.Definitions.LaunchRoutingRules.Insert(0, new LaunchRuleData { MatchTypePipe = urlBits[0], MatchValuePipe = urlBits[1], MatchValue2Pipe = urlBits[2], RouteTo = AppView.CollectionList });
					break;
				case 4:  // collection screen
					context.Definitions.LaunchRoutingRules.Insert(0, new LaunchRuleData { MatchTypePipe = urlBits[0], MatchValuePipe = urlBits[1], MatchValue2Pipe = urlBits[2], MatchValue3Pipe = urlBits[3], RouteTo = AppView.Entry });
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
			var projectsInstalled = context.Projects.ProjectsInstalled();
			// With no projects installed, FirstScreen is shown before any launch value or login is
			// looked at.
			if (!projectsInstalled) {
				Navigate(AppView.FirstScreen, parameters);
				return;
			}			

			// continue where we left off?
			var launch = context.Conf.MobileAppStore().GetString(MobileAppValues.LaunchAppKey);
			// A stored launch value is removed, so it applies to one start only. When present,
			// FormsList opens without initializing the designer.
			if (!string.IsNullOrEmpty(launch)) {
                context.Conf.MobileAppStore().Remove(MobileAppValues.LaunchAppKey);
                launch = "*";

				if (launch == "*") {
					Navigate(AppView.FormsList, parameters);
					return;
				}
			}			

			// is this a new user?
			if (isNewUser) {
				Navigate(AppView.LoginScreen, parameters);
				return;
			}			

			// everything is setup and we have data - display.
			context.Designer.Initialize();
			Navigate(AppView.FormsList, parameters);
		}


        /// <summary>
        /// Returns null once the entry is opened, otherwise an error text. Each failure is also
        /// queued in SystemMessages.
        /// </summary>
        public string OpenEntry(Guid entryId)
        {
            var entry = context.Definitions.GetFormEntry(entryId);
            if (entry == null)
            {
                SystemMessages.AddError(LocalizationKeys.UnableToOpenEntry.GetString());
                return "Unable to open entry";
            }

            if (!entry.CanEdit)
            {
                SystemMessages.AddWarning(LocalizationKeys.CannotView.GetString());
                return LocalizationKeys.CannotView.GetString();
            }

            var formPR = new FormPR(new FormPRParams(entry.Definition, AppView.FormEntry, null));
            formPR.ActiveEntry = entry;
            formPR.ResumeEditing(-1, false, false);

            return null;
        }

        public string PrintFormEntry(Guid entryId)
        {

            var screen = new WebViewScreen();
            screen.ActInstructions = LocalizationKeys.CompleteEntryPrintHelp.GetString();

            // The Guid is appended in its default 36-character hyphenated form. The base must not
            // end in "/", or the path gets a double slash.
            var url = context.Conf.SyncUrlBase();
            url += "/entryprint.aspx?i=";
            url += entryId;

            screen.Url = url;


            var pr = new ScreenPR<WebViewScreen>(screen, AppView.WebViewScreen);
            Navigate(AppView.WebViewScreen, new object[] { pr });
            return null;
        }

        /// <summary>
        /// The entry is reset only once the new presenter reports EntryPresented. Its data is
        /// cleared and stored before editing resumes, so the store holds the blank state.
        /// </summary>
        private void RestartEntry(FormEntry entry)
        {
            var formPR = new FormPR(new FormPRParams(entry.Definition, AppView.FormEntry, null));
            formPR.EntryPresented += (key) =>
            {
                entry.WorkingXml = EntryData.DefaultXml;
                entry.Screen = null;
                entry.ScreenData = null;
                formPR.ActiveEntry = entry;
                context.DataStore.UpdateEntry(entry);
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
            var task = context.Definitions.GetTaskDefinition(taskId);
            if (task == null)
            {
                SystemMessages.AddError(LocalizationKeys.UnableToOpenTask.GetString());
                return "Unable to open task";
            }

            // handle our back navigation

            var mapping = new TaskMapping(context.TaskFactory, task, this.CurrentPresenter.CurrentEntry, CurrentPresenter.Data.Copy());
            Navigate(AppView.TaskRunner, new object[] { mapping });

            return null;
        }

        public string OpenScreen(Guid screenKey, string keyValue)
        {
            var formDef = context.Definitions.GetFormDefinitionByScreenKey(screenKey);
            if (formDef == null)
            {
                SystemMessages.AddError(LocalizationKeys.UnableToOpenScreen.GetString());
                return "Unable to open screen";
            }

            var masterScreen = formDef.GetScreen(DataAccessConstants.ROOT_FORM_SCREEN_NAME);
            if (masterScreen == null)
            {
                SystemMessages.AddError(LocalizationKeys.UnableToOpenScreen.GetString());
                return "Unable to open screen";
            }

            // look for the source value
            var sourceValue = !string.IsNullOrWhiteSpace(keyValue)
                             ? keyValue
                             : CurrentPresenter.Data.First(DataAccessConstants.SOURCE_VALUE_KEY).Value.Value;

            // search for our related entries
            var searchResult = context.DataStore.SearchFormEntries(new [] { masterScreen.Name }, new []
                                                                       {
                                                                           new QuestionData {Type = QuestionData.TYPE_TEXTVALUE,
                                                                               TopScreenKey = masterScreen.ScreenKey,
                                                                               Position = masterScreen.Position,
                                                                               Value = sourceValue,
                                                                           },
                                                                       }, formDef.FormKey != new Guid()
                ? new [] { new SortData { TopScreenKey = masterScreen.ScreenKey, Position = masterScreen.Position, QuestionType = QuestionData.TYPE_FIELD_UPDATED_DATETIME, OrderBy = SortOrder.Descending } }
                : new [] { new SortData { TopScreenKey = masterScreen.ScreenKey, Position = masterScreen.Position, QuestionType = QuestionData.TYPE_DATETIME, OrderBy = SortOrder.Descending, TypeParam = DataAccessConstants.DATETIME_PARAMETER_DOCUMENT_ID } }
            , 0, 2);

            if (searchResult.Count == 0)
            {
                SystemMessages.AddError(LocalizationKeys.UnableToOpenScreen.GetString());
                return "Unable to open screen";
            }

            // More than one match counts as a failure, but it is queued as a warning rather than
            // an error.
            if (searchResult.Count != 1)
            {
                SystemMessages.AddWarning(LocalizationKeys.UnableToOpenScreen.GetString());
                return "Unable to open screen";
            }

            if (searchResult[0].FormDefinitionKey != formDef.FormKey)
            {
                SystemMessages.AddError(LocalizationKeys.UnableToOpenScreen.GetString());
                return "Unable to open screen";
            }

            OpenRelatedEntry(searchResult[0].Key);

            return null;
        }

        private void OpenRelatedEntry(Guid entryId)
        {
            var actionInteractions = context.Definitions.GetActionInteractions(CurrentPresenter.Data);
            if (actionInteractions != null && actionInteractions.Count > 0)
            {
                foreach (var interaction in actionInteractions)
                {
                    this.NavigateInteractionAsync(interaction,
                                                  context.Definitions.GetFormDefinition(interaction.TaskKey).Name,
                                                  flag => OnInteractionCompleted(entryId));
                }
            }

            // OpenEntry runs right after the interactions are started, without waiting for any of
            // them to finish.
            OpenEntry(entryId);
        }

        private void OnInteractionCompleted(Guid entryId)
        {
        }

        public string OpenForm(Guid screenKey, List<KeyValue> fieldParams)
        {
            // get our screen and form definitions
            var screen = context.Designer.GetScreen(screenKey);
            if (screen == null) return GENERIC_ERROR;
            var definition = context.Definitions.GetFormDefinition(screen.FormId);
            if (definition == null) return GENERIC_ERROR;

            // setup our entry
            var entry = context.DataStore.AddFormEntry(definition, null, true, false, false, false);
            entry.PopulateHiddenFields();

			if (fieldParams != null) {
				foreach (var kv in fieldParams) {
					// look for our question and fill in value if we find some
					var question = context.Data.QuestionCache.SingleOrDefault(q => q.ParamKey() == kv.Key);
					if (question != null) {
						entry.Data.First(question.PositionParam()).Value.Value = kv.Value;
					}
				}
			}

            // create our presenter
            var insertData = new FormPRParams(definition, AppView.FormEntry, null);

            var formPR = new FormPR(insertData);
            // Once the entry is completed, the app moves to EntrySaved and hands over this
            // presenter.
            formPR.EntryCompleted += () =>
            {
                this.Navigate(AppView.EntrySaved, new object[] { formPR });
            };
            formPR.ActiveEntry = entry;
            formPR.ResumeEditing(-1, false, false);

            return null;
        }

		public void OpenFileAsync(string filePath, Action<string> result) {
            // Passes an empty Guid and TransferType.None.
            OpenFileAsync(filePath, new Guid(), TransferType.None, result);
        }

        public void OpenFileAsync(string filePath, Guid relatedId, TransferType type, Action<string> result)
        {
            // make sure we have a place to save it
            var ret = context.Conf.DownloadFolder;
            var outPath = context.Conf.Storage.GetTempStorageFolder(ret);
            // For "/files/report.pdf", the request goes to SyncUrlBase plus that path and the file
            // is saved as "report.pdf" in the temp folder.
            var outFile = Path.Combine(outPath, Path.GetFileName(filePath));
            var http = new MonoClient();
			var conf = new HttpConf(context);
			// The form content is built on the calling thread; only the request runs on the worker
			// task.
			var content = new FormUrlEncodedContent(conf.Parameters);

            Task.Factory.StartNew(() => {
                var response = http.PostAsync(context.Conf.SyncUrlBase() + filePath, content);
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

                    context.Conf.Storage.OpenFile(outFile);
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

            var uri = context.Conf.SyncUrlBase()
                        + "/doc.aspx?i="
                        + docId;

            OpenFileAsync(uri, result);
        }



        #region Demo Stuff...
        private void StartDemo()
        {
            var task = new Task(RunDemo);
            task.Start();
        }

        private void DemoLogin()
        {
            var loginModel = context.PIM.CurrentLogin;
            loginModel.Password = "-";

            var pass = false;

            try
            {
                var loginservicefunc = context.Factory.GetLoginServiceInterface;
                var lila = loginservicefunc.Login(loginModel, context.Conf.ApplicationKey);

                if (lila.Success)
                {
                    pass = true;
                    // FormsList is opened before DemoStart, so DemoStart is the last screen shown.
                    // The return skips the failure messages.
                    Navigate(AppView.FormsList, DefaultParameters);
                    Navigate(AppView.DemoStart, DefaultParameters);
                    return;
                }
                else
                {
                    SystemMessages.AddError(lila.Error);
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
