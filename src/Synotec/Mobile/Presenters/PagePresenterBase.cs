using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Synotec.Mobile.UI;
using Synotec.Mobile.Abstraction;
using Synotec.Common;

namespace Synotec.Mobile.Presenters {
    /// <summary>
    /// Base PR class as the mediator, with specified model and content page, so we know what the model and page types are for 'PrevPresenterAs'
    /// </summary>
    /// <typeparam name="M"></typeparam>
    /// <typeparam name="V"></typeparam>
    public abstract partial class PagePresenterBase<M, V> : IPagePresenter where M : class,  new() where V : VPage {
        private object userState;
        private int userStateIndex;

        /// <summary>
        /// Template method, to be overriden/implemented by sub classes, to initialise the Model object and possibly other non Page members
        /// </summary>
        /// <param name="parameters">parameters, if any, specified via Initialise() method</param>
        protected abstract void InitialiseModel(object[] parameters);
        /// <summary>
        /// Template method, to be overriden/implemented by sub classes, to initialise the content Page object
        /// </summary>
        protected abstract void InitialisePage();

        protected PagePresenterBase() {
        }

        /// <summary>
        /// A presenter with its nav bar title set from the start.
        /// </summary>
        protected PagePresenterBase(string title) {
            Title = title;
        }

        /// <summary>
        /// Initialise the presenter and attach to content page
        /// </summary>
        /// <param name="parameters">Optional parameters passed on by creating presenter, can be retrieved in sub class via parameters array</param>
        public void Initialise(object[] parameters) {
            // InitialiseModel must run first because it creates Page, which every following step
            // uses.
            InitialiseModel(parameters);
            // A Context set before Initialise is kept. Only a missing one falls back to
            // AppConfig.Context.
            if (Context == null) {
                Context = AppConfig.Context;
            }
            // The presenter shown before this one (the one on top of the navigation stack) is the
            // one back returns to.
            if (PrevPresenter == null && Context?.Navigation?.CurrentPresenter != this) {
                PrevPresenter = Context?.Navigation?.CurrentPresenter;
            }
            // On a fresh presenter IsBusy is false and the message is null, so this returns early
            // without touching the popup.
            SetBusy(false, null);
            // The nav bar's back button routes to BackUIHandler, its right button forward and its
            // left button to NavBackBtnTapped.
            if (Page.NavBar != null) {
                if (Page.NavBar.BackBtn != null) Page.NavBar.BackBtn.Tapped = v => {
                    BackUIHandler();
                };
                if (Page.NavBar.RightBtn0 != null) Page.NavBar.RightBtn0.Tapped = v => {
                    NavigateForward();
                };
                if (Page.NavBar.LeftBtn0 != null) Page.NavBar.LeftBtn0.Tapped = v => {
                    NavBackBtnTapped();
                };
            }
            // The nav bar is set up after the layout, and the page becomes current last.
            InitialisePage();
            InitialiseNavBar();
            if (Context?.Navigation != null) {
                Context.Navigation.CurrentView = Page;
            }
        }

        /// <summary>
        /// The back button: leaves this screen.
        /// </summary>
        protected virtual void BackUIHandler() {
            NavBackBtnTapped();
        }

        /// <summary>
        /// The nav bar's right button; a screen that goes forward overrides it.
        /// </summary>
        protected virtual void NavigateForward() {
        }

        /// <summary>
        /// Leaves this screen: navigation pops it and shows the one before.
        /// </summary>
        public void ExitPage() {
            var navigation = Context?.Navigation ?? AppConfig.Navigation;
            if (navigation != null && navigation.CurrentPresenter == this) {
                navigation.GoBack();
            }
            else {
                ExitScreen();
            }
        }

        /// <summary>
        /// Called by navigation when this screen is popped: it is marked exiting and released.
        /// </summary>
        public virtual void ExitScreen() {
            IsExiting = true;
            Release();
        }

        /// <summary>
        /// Runs the action on the UI thread (at once when there is no UI context).
        /// </summary>
        public void ScreenRun(Action action) {
            if (Context == null) {
                action();
                return;
            }
            Context.QueueOnUiThread(action);
        }

        /// <summary>
        /// The parameters the screen was last navigated from with.
        /// </summary>
        public object NavParameters {
            get;
            set;
        }

        /// <summary>
        /// The screen's data (a form's answers); none by default.
        /// </summary>
        public virtual object Data {
            get { return null; }
        }

        /// <summary>
        /// The page of the screen that is showing (a form's current page); none by default.
        /// </summary>
        public virtual object CurrentPage {
            get { return null; }
        }

        /// <summary>
        /// The entry the screen works on; none by default.
        /// </summary>
        public virtual object CurrentEntry {
            get { return null; }
        }

        /// <summary>
        /// The page, as presenters name it.
        /// </summary>
        protected V View {
            get { return Page; }
        }

        /// <summary>
        /// The page's nav bar.
        /// </summary>
        protected VNavBar NavBar {
            get { return Page?.NavBar; }
        }

        /// <summary>
        /// Set false while the nav bar's back button is hidden.
        /// </summary>
        protected bool EditorToNext {
            get;
            set;
        } = true;

        /// <summary>
        /// called when the screen is navigated
        /// </summary>
        public virtual void OnResume() {
            // Refreshes the nav bar through ScreenRun. Overrides that skip the base must refresh
            // it themselves.
            ScreenRun(delegate {
                SetNavBar();
            });
        }

        /// <summary>
        /// Content control model object(not to be confused with datamodel)
        /// </summary>
        public M Model {
            get;
            protected set;
        }

        /// <summary>
        /// Content control that is registered with mediator
        /// </summary>
        public V Page {
            get;
            protected set;
        }

        /// <summary>
        /// Content control as its base page type
        /// </summary>
        public VPage VPage
        {
            get { return Page; }
        }

        /// <summary>
        /// Reference to the app's context object, can be overriden if required
        /// </summary>
        public IContext Context {
            get;
            set;
        }

        /// <summary>
        /// Title shown in the header bar
        /// </summary>
        public string Title {
            get;
            set;
        }

        /// <summary>
        /// Initialise content's header bar,with title, back button etc
        /// </summary>
        protected virtual void InitialiseNavBar() {
            // Acts only when the nav bar is visible; otherwise EditorToNext keeps its value. The
            // back button shows only when there is a screen to go back to.
            if (Page.NavBar != null && Page.NavBar.Visible) {
                if (Page.NavBar.BackBtn != null)
                    Page.NavBar.BackBtn.Visible = PrevPresenter != null;
                if (Page.NavBar.Title != null && Title != null)
                    Page.NavBar.Title.Text = Title;
                EditorToNext = false;
            }
        }

        /// <summary>
        /// Refresh the content's header bar, can be overriden
        /// </summary>
        protected virtual void SetNavBar() {
            _navButtons = 0;
        }

        /// <summary>
        /// handle back tap, can be overriden(override and don't call base to stop back from happening)
        /// </summary>
        protected virtual void NavBackBtnTapped() {
            ExitPage();
        }

        /// <summary>
        /// Buttons added since the nav bar was last set (SetNavBar starts again from 0).
        /// </summary>
        protected int _navButtons;

        /// <summary>
        /// The first button goes left on the nav bar, the next ones right; a tap reaches
        /// NavBtnTapped with the button's index.
        /// </summary>
        protected void AddNavBarButton(string icon, string text = null) {
            var index = _navButtons++;
            var btn = index == 0 ? Page.NavBar.LeftBtn0 : index == 1 ? Page.NavBar.RightBtn0 : Page.NavBar.RightBtn1;
            btn.Icon = icon;
            btn.Text = text;
            btn.Visible = true;
            btn.Tapped = e => NavBtnTapped(index);
        }

        /// <summary>
        /// handle nav bar tap, can be overriden(override and don't call base to stop back from happening)
        /// </summary>
        /// <param name="btnIndex"></param>
        protected virtual void NavBtnTapped(int btnIndex) {
            if (btnIndex == 2) {
                NavBackBtnTapped();
            }
        }

        /// <summary>
        /// Is Content control ready(stop data updates until this is complete)
        /// </summary>
        public bool IsReady {
            get;
            protected set;
        }

        /// <summary>
        /// Is content control busy(disable fields/buttons etc so that input is not allowed until busy popup is closed)
        /// </summary>
        public bool IsBusy {
            get;
            private set;
        }

        /// <summary>
        /// Message shown in the busy popup
        /// </summary>
        public string IsBusyOriginalMessage {
            get;
            private set;
        }

        /// <summary>
        /// Set busy, will popup with message
        /// </summary>
        /// <param name="isBusy"></param>
        /// <param name="busyMessage"></param>
        /// <param name="forceUpdate"></param>
        public void SetBusy(bool isBusy, string busyMessage, bool forceUpdate = false, bool canBeUserCancelled = false) {
            // A repeat of the same state and message is ignored unless forceUpdate is set. IsBusy
            // and the message change at once, while the popup change is queued through ScreenRun.
            if ((isBusy == IsBusy)
              && (IsBusyOriginalMessage == busyMessage)
              && (forceUpdate == false)) {
                return;
            }
            IsBusyOriginalMessage = busyMessage;
            IsBusy = isBusy;
            ScreenRun(() => {
                if (isBusy) {
                    // With no LoadingIndicator nothing is shown, but IsBusy still changes.
                    if (Page?.LoadingIndicator != null) {
                        Page.LoadingIndicator.CanUserCancel = canBeUserCancelled;
                        Page.LoadingIndicator.Title = busyMessage;
                        Page.LoadingIndicator.Message = busyMessage;
                        Page.LoadingIndicator.UpdateUI();
                        Page.LoadingIndicator.Show();
                    }
                }
                else {
                    if (Page?.LoadingIndicator != null) {
                        Page.LoadingIndicator.Dismiss();
                    }
                }
            });
        }

        /// <summary>
        /// presents the busy popup with message and progress bar limited from first border to second
        /// </summary>
        /// <param name="isBusy"></param>
        /// <param name="busyMessage"></param>
        /// <param name="isParallel"></param>
        public void SetBusy(bool isBusy, string busyMessage, bool isParallel)  {
            // The standard caption is appended after "://n", so the message is never null from
            // here on.
            busyMessage = ((busyMessage + ("://n" + "Please wait...")));
            if (!isParallel) {
                SetBusy(isBusy, busyMessage, false, false);
                return;
            }
            // In parallel mode the popup is shown but IsBusy is reset to false, so IsBusy doesn't
            // report that popup; closing it is therefore forced.
            SetBusy(isBusy, busyMessage, !isBusy);
            if (isBusy) {
                IsBusy = false;
            }
        }

        /// <summary>
        /// only works if the busy popup is showing - change the text in the busy popup
        /// </summary>
        /// <param name="appendMessage"></param>
        public void UpdateBusy(string appendMessage) {
            ScreenRun(() => {
                if (appendMessage != null) {
                    // Needs Page.LoadingIndicator. The text is the original message, then "://n",
                    // then the appended part; null restores the original message.
                    Page.LoadingIndicator.Title = IsBusyOriginalMessage + "://n" + appendMessage;
                }
                else {
                    Page.LoadingIndicator.Title = IsBusyOriginalMessage;
                }
                Page.LoadingIndicator.UpdateUI();
            });
        }

        /// <summary>
        /// Show Alert
        /// </summary>
        /// <param name="alertMessage"></param>
        public void ShowAlert(string alertMessage) {
            // Shown in the page's dialog box through the shell, with one "Ok" option.
            ScreenRun(() => {
                if (Page?.Dialog == null)
                    return;
                Page.Dialog.Title = "pop";
                Page.Dialog.Message = alertMessage;
                Page.Dialog.Option1 = "Ok";
                Page.Dialog.Option2 = "";
                Page.Dialog.Option3 = "";
                Page.Dialog.OptionSelected = null;
                Page.Dialog.Show();
            });
        }

        /// <summary>
        /// present a small black message box that disappears after 3 seconds with the given text
        /// </summary>
        /// <param name="message"></param>
        public void ShowInfoMessage(string message, bool persistPastDetach = false)  {
            ScreenRun(() => {
                if (Page?.Toast == null)
                    return;
                Page.Toast.Message = message;
                // Unless asked to persist, the toast goes when the page is detached.
                Page.Toast.PersistPastDetach = persistPastDetach;
                Page.Toast.Duration = 3000;
                Page.Toast.Show();
                var message2 = message;
                Task.Delay(3000).ContinueWith(t => ScreenRun(() => {
                    // Hidden only if the toast still shows this message, so an older timer doesn't
                    // hide a newer message.
                    if (Page?.Toast != null && Page.Toast.Message == message2) {
                        Page.Toast.Dismiss();
                    }
                }));
            });
        }

        /// <summary>
        /// the presenter that set us to be current(handles backing back)
        /// </summary>
        public IPagePresenter PrevPresenter {
            get;
            set;
        }

        /// <summary>
        /// set while this presenter is exiting(when true the screen navigated events do not notify OnResume()
        /// </summary>
        public bool IsExiting {
            get;
            set;
        }

        /// <summary>
        /// quietly exits this presenter and also exits the previous presenter if its not visible
        /// </summary>
        protected void SetExit() {
            if (PrevPresenter != null) {
                var prevVPage = (PrevPresenter.VPage);
                var navigation = Context?.Navigation;
                // The previous presenter is marked IsExiting while its page is made current.
                // PrevPresenter is null during the switch and restored afterwards.
                PrevPresenter.IsExiting = true;
                PrevPresenter.ScreenRun(delegate {
                    IPagePresenter prevPrevPresenter = PrevPresenter;
                    PrevPresenter = null;
                    if (navigation != null) navigation.CurrentView = (prevVPage);
                    PrevPresenter = prevPrevPresenter;
                    PrevPresenter.IsExiting = false;
                    if (prevVPage != null && prevVPage.IsAttached) {
                        return;
                    }
                    SetExit();
                });
            }
            PrevPresenter = null;
        }

        /// <summary>
        /// the presenter has crticial error
        /// </summary>
        public bool HasCriticalError {
            get;
            set;
        }

        /// <summary>
        /// a critcal error occured, present the message
        /// </summary>
        public void ShowCriticalError(string message, Exception e) {
            SetBusy(false, null, false);
            ScreenRun(() => {
                // Hidden directly as well, because SetBusy can return early without touching the
                // popup.
                Page?.LoadingIndicator?.Dismiss();
            });
            Context.Logger.Error("Critical Error: " + message, e);
        }

        /// <summary>
        /// Override if required to implement handling of URLS that are external to the app and have been passed to the app(ie: http query strings clicked in apps like email)
        /// </summary>
        /// <param name="url"></param>
        public virtual bool OnIncomingAppLink(string url) {
            return false;
        }

        #region IDisposable members
        public virtual void Release() {
            // A second Release does nothing, since Page and Model are both null by then.
            if (Page != null) {
                // Page is copied to a local because it is set to null below before the queued
                // dispose runs, first on a background call and then on the GUI thread.
                var page = Page;
                Task.Run(() => {
                    ScreenRun(() => {
                        page.LoadingIndicator?.Dismiss();
                        page.Detach();
                    });
                });
                Page = null;
            }
            if (Model != null) {
                // Only VControls inside enumerable bind properties of M are disposed; other
                // property values are left alone.
                foreach (var p in PropertyManager.GetBindProperties(typeof(M)).Values) {
                    var value = p.GetValue(Model, null);
                    if (value is IEnumerable<VControl>) {
                        value = value as IEnumerable<VControl>;
                        foreach (var v in ((IEnumerable<VControl>)value)) {
                            v.Detach();
                        }
                    }
                }
                Model = null;
            }
        }
        #endregion
    }
}
