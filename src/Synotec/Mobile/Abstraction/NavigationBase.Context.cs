using System;
using System.Collections.Generic;
using System.Linq;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Mobile.Models;
using Synotec.Mobile.Presenters;
using Synotec.Mobile.Presenters.FormWidgets;
using Synotec.Mobile.UI;

namespace Synotec.Mobile.Abstraction
{
    /// <summary>
    /// The half of NavigationBase its screens rest on: the UI context, the launch rules, the
    /// user's start screen, the dialog and the messages shown to the user.
    /// </summary>
    public abstract partial class NavigationBase
    {
        /// <summary>
        /// Returned by the open methods when the screen or its form is missing.
        /// </summary>
        public const string GENERIC_ERROR = "Unable to open";

        /// <summary>
        /// The stored value that asks the next start to continue where the user left off.
        /// </summary>
        public const string LaunchAppKey = "LaunchApp";

        /// <summary>
        /// The parameters a screen is opened with when the caller has none.
        /// </summary>
        public static readonly object[] DefaultParameters = new object[0];

        private List<LaunchRuleData> _launchRoutingRules;

        /// <summary>
        /// The UI context screens are shown in (set at start through populateContext).
        /// </summary>
        protected IContext context;

        protected void populateContext(IContext newContext)
        {
            // A start without a context keeps the one already held.
            if (newContext != null)
                context = newContext;
            if (context == null)
                context = AppConfig.Context;
        }

        /// <summary>
        /// Where incoming app links are routed (IncomingValue: the link's type; InteractValue: its
        /// value; InteractTarget: the AppView name): the rules links add, then the provider's own.
        /// </summary>
        public List<LaunchRuleData> LaunchRoutingRules
        {
            get
            {
                if (_launchRoutingRules == null)
                    _launchRoutingRules = new List<LaunchRuleData>(Provider.Get()?.Config?.LaunchData?.LaunchRules ?? new List<LaunchRuleData>());
                return _launchRoutingRules;
            }
        }

        /// <summary>
        /// Exits every screen, then opens what the first launch rule routes to, or else the start
        /// screen (the sign-in screen when no one is signed in).
        /// </summary>
        public void ResetToLaunch()
        {
            while (ScreenStack.Count > 0)
                ScreenStack.Pop().Exit();

            var rule = LaunchRoutingRules.FirstOrDefault();
            AppView view;
            if (rule != null && Enum.TryParse(rule.InteractTarget, out view))
            {
                Navigate(view, new object[] { rule.IncomingValue, rule.InteractValue });
                return;
            }

            OpenStartScreen(AppConfig.User == null, false, context, DefaultParameters);
        }

        /// <summary>
        /// The signed-in user's start screen; without one, the icon board.
        /// </summary>
        protected void OpenUserStartScreen(object[] parameters)
        {
            var startKey = AppConfig.User?.StartScreenKey ?? Guid.Empty;
            if (startKey != Guid.Empty && Screen.GetLatest<Screen>(startKey) != null)
            {
                OpenScreen(startKey, null);
                return;
            }
            Navigate(AppView.IconBoard, parameters);
        }

        /// <summary>
        /// Shows a dialog on the current page with up to three options; choosing one runs its
        /// action (a null action does nothing).
        /// </summary>
        public void ShowDialog(string title, List<KeyValuePair<string, Action>> options, int defaultOption, bool cancellable)
        {
            var dialog = CurrentPresenter?.VPage?.Dialog;
            if (dialog == null)
                return;

            dialog.Title = title;
            dialog.Message = null;
            dialog.Option1 = options.Count > 0 ? options[0].Key : null;
            dialog.Option2 = options.Count > 1 ? options[1].Key : null;
            dialog.Option3 = options.Count > 2 ? options[2].Key : null;
            dialog.OptionSelected = index =>
            {
                if (index >= 0 && index < options.Count)
                    options[index].Value?.Invoke();
            };
            CurrentPresenter.ScreenRun(() => dialog.Show());
        }

        /// <summary>
        /// The current screen's busy indicator, with its message.
        /// </summary>
        public void ShowLoading(string message)
        {
            CurrentPresenter?.SetBusy(true, message);
        }

        public void HideLoading()
        {
            CurrentPresenter?.SetBusy(false, null);
        }

        /// <summary>
        /// What each widget let go of when it is released (the state it heard, the files it fetched).
        /// </summary>
        private readonly Dictionary<object, Action> _releases = new Dictionary<object, Action>();

        /// <summary>
        /// Runs once when the widget is released (through Release).
        /// </summary>
        public void OnRelease(object widget, Action release)
        {
            lock (_releases)
                _releases[widget] = (_releases.TryGetValue(widget, out var released) ? released : null) + release;
        }

        /// <summary>
        /// Releases a widget's joins to the screens and services it used.
        /// </summary>
        public void Release(object widget)
        {
            Action released;
            lock (_releases)
                if (_releases.TryGetValue(widget, out released))
                    _releases.Remove(widget);
            released?.Invoke();
        }

        /// <summary>
        /// Shows a picture full size on the image screen: its bytes are written to a file of
        /// the kind the presenter shows (a GIF, or a PNG).
        /// </summary>
        public void NavigateTo<TPresenter>(ResourceNavigateArg arg)
        {
            var ext = typeof(TPresenter) == typeof(GifResourcePR) ? ".gif" : ".png";
            var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + ext);
            arg.Data.Position = 0;
            using (var file = System.IO.File.Create(path))
                arg.Data.CopyTo(file);
            Navigate(AppView.ImageDisplay, new object[] { path });
        }

        /// <summary>
        /// The task screens' page stack, on the navigation: Stack shows a page, Pop goes back. A
        /// page's name is kept on the screen Stack opened for it, so it goes when that screen is
        /// left, whichever way.
        /// </summary>
        private List<string> _pageNames => ScreenStack.Reverse().Select(a => a.PageName).Where(n => n != null).ToList();

        public class PageEntry
        {
            public object Model { get; set; }
        }

        public Dictionary<PageNames, PageEntry> Pages { get; } = Enum.GetValues(typeof(PageNames)).Cast<PageNames>().ToDictionary(p => p, p => new PageEntry());

        public object Stack(PageNames page, object parameter = null)
        {
            var screens = ScreenStack.Count;
            switch (page)
            {
                case PageNames.Form:
                    var form = Pages[PageNames.Form].Model as Form;
                    OpenForm(form.ScreenKey, null, form.Activity);
                    break;
                case PageNames.LoginTimeout:
                    Navigate(AppView.Login, new object[0]);
                    break;
                default:
                    Navigate(AppView.TaskDetail, new[] { parameter });
                    break;
            }
            if (ScreenStack.Count > screens)
                ScreenStack.Peek().PageName = page.ToString();
            return page;
        }

        public object Pop(int count = 1)
        {
            object page = null;
            for (var i = 0; i < count; i++)
            {
                if (_pageNames.Count > 0)
                {
                    page = _pageNames[_pageNames.Count - 1];
                }
                GoBack();
            }
            return page;
        }

        /// <summary>
        /// The navigation keeps no page state apart from its screens, so there is nothing to save.
        /// </summary>
        public void SavePage(object page)
        {
        }

        public void DoNotSavePage()
        {
        }

        public string GetCurrentPageIndexName()
        {
            return _pageNames.LastOrDefault() ?? "";
        }

        public string GetPreviousPageIndexName()
        {
            return _pageNames.Count > 1 ? _pageNames[_pageNames.Count - 2] : "";
        }
    }

    /// <summary>
    /// The pages of the task screens' page stack (NavigationBase.Stack).
    /// </summary>
    public enum PageNames
    {
        TaskDetails,
        Form,
        LoginTimeout
    }

    /// <summary>
    /// Texts navigation shows the user.
    /// </summary>
    public enum LocalizationKeys
    {
        ViewMissing,
        UnableToOpenEntry,
        CannotView,
        CancelLabel,
        Start,
        ConfirmDeletionTitle,
        UnableToOpenTask,
        UnableToOpenScreen,
        AppArtifactNotFound,
        AppServiceError,
        ProblemDemoPage,
        TryAgain
    }

    public static class LocalizationKeysExtensions
    {
        private static readonly Dictionary<LocalizationKeys, string> Texts = new Dictionary<LocalizationKeys, string>
        {
            { LocalizationKeys.ViewMissing, "This screen is not available." },
            { LocalizationKeys.UnableToOpenEntry, "Unable to open entry" },
            { LocalizationKeys.CannotView, "This entry cannot be viewed." },
            { LocalizationKeys.CancelLabel, "Cancel" },
            { LocalizationKeys.Start, "Start again" },
            { LocalizationKeys.ConfirmDeletionTitle, "Clear this entry and start again?" },
            { LocalizationKeys.UnableToOpenTask, "Unable to open task" },
            { LocalizationKeys.UnableToOpenScreen, "Unable to open screen" },
            { LocalizationKeys.AppArtifactNotFound, "The file was not found." },
            { LocalizationKeys.AppServiceError, "The service could not be reached: {0}" },
            { LocalizationKeys.ProblemDemoPage, "There was a problem opening the demo." },
            { LocalizationKeys.TryAgain, "Please try again." }
        };

        public static string GetString(this LocalizationKeys key)
        {
            string text;
            return Texts.TryGetValue(key, out text) ? text : key.ToString();
        }
    }

    /// <summary>
    /// Warnings and errors for the user: each is kept (newest last), logged, and shown as an alert
    /// on the current screen.
    /// </summary>
    public static class SystemMessages
    {
        private static readonly List<string> _messages = new List<string>();

        public static IList<string> Messages
        {
            get { lock (_messages) return _messages.ToList(); }
        }

        public static void Clear()
        {
            lock (_messages) _messages.Clear();
        }

        public static void AddWarning(string message)
        {
            Add(message, null);
        }

        public static void AddWarning(LocalizationKeys key, params object[] args)
        {
            Add(string.Format(key.GetString(), args), null);
        }

        public static void AddError(string message)
        {
            Add(message, null);
        }

        public static void AddError(LocalizationKeys key, params object[] args)
        {
            Add(string.Format(key.GetString(), args), null);
        }

        public static void AddError(Exception e)
        {
            Add(e.Message, e);
        }

        private static void Add(string message, Exception e)
        {
            lock (_messages) _messages.Add(message);
            if (e != null)
                AppConfig.Logger?.Error(message, e);
            else
                AppConfig.Logger?.Debug(message);
            AppConfig.Navigation?.CurrentPresenter?.ShowAlert(message);
        }
    }
}
