using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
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
        /// Initialise the presenter and attach to content page
        /// </summary>
        /// <param name="parameters">Optional parameters passed on by creating presenter, can be retrieved in sub class via parameters array</param>
        public void Initialise(object[] parameters) {
            // InitialiseModel must run first because it creates Page, which every following step
            // uses.
            InitialiseModel(parameters);
            // A Context set before Initialise is kept. Only a missing one falls back to
            // CrossGlobal.Context.
            if (Context == null) {
                Context = CrossGlobal.Context;
                Page.Context = Context;
            }
            Page.Context = Context;
            if (PrevPresenter != null) {
                Context.Navigation.PagePresenter = (PrevPresenter.Page);
            }
            // On a fresh presenter IsBusy is false and the message is null, so this returns early
            // without touching the popup.
            SetBusy(false, null);
            // Nav bar taps and the screen's back action both route to BackUIHandler.
            Page.NavigationBar.OnNavBtnTapped = () => {
                BackUIHandler();
            };
            Context.Screen.OnBack = () => {
                BackUIHandler();
            };
            Page.NavigationBar.OnRightBtnTapped = () => {
                NavigateForward();
            };
            Page.NavigationBar.OnLeftBtnTapped = () => {
                NavBackBtnTapped();
            };
            // The page stays hidden while InitialisePage lays it out. The nav bar is set up after
            // the layout, and the page becomes current last.
            Page.IsVisible = false;
            InitialisePage();
            InitialiseNavBar();
            Context.Navigation.Current = Page;
        }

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
            // Acts only when the nav bar view is visible; otherwise EditorToNext keeps its value.
            if (Page.VwNavigationBar.IsVisible) {
                Page.NavigationBar.BackButton.IsVisible = false;
                EditorToNext = false;
            }
        }

        /// <summary>
        /// Refresh the content's header bar, can be overriden
        /// </summary>
        protected virtual void SetNavBar() {
        }

        /// <summary>
        /// handle back tap, can be overriden(override and don't call base to stop back from happening)
        /// </summary>
        protected virtual void NavBackBtnTapped() {
            ExitPage();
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
                    // With no BusyPopup nothing is shown, but IsBusy still changes.
                    if (Page.BusyPopup != null) {
                        Page.BusyPopup.IsCancellable = canBeUserCancelled;
                        Page.BusyPopup.IsBusy = false;
                        Page.BusyPopup.WidthRequest = 90;
                        Page.BusyPopup.IsBusy = true;
                        Page.BusyPopup.BusyText = busyMessage;
                        Page.BusyPopup.FastIsVisible = true;
                        // The page stack is locked while the popup shows and unlocked when it
                        // hides.
                        Page.IsStackLocked = true;
                    }
                }
                else {
                    if (Page.BusyPopup != null) {
                        Page.BusyPopup.FastIsVisible = false;
                        Page.IsStackLocked = false;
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
            // here on. Unlike the other overload, this one reads Page.BusyPopup without a null
            // check.
            busyMessage = ((busyMessage + ("://n" + CrossGlobal.Localise("strings.standardbusytextcaption"))));
            Page.BusyPopup.SetBusyProgressRange(0.1, 0.9);
            if (!isParallel) {
                SetBusy(isBusy, busyMessage, false, false);
                return;
            }
            // In parallel mode the popup is shown but IsBusy is reset to false, so IsBusy doesn't
            // report that popup.
            SetBusy(isBusy, busyMessage);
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
                    // Needs Page.BusyPopup. The text is the original message, then "://n", then
                    // the appended part; null restores the original message.
                    Page.BusyPopup.BusyText = IsBusyOriginalMessage + "://n" + appendMessage;
                }
                else {
                    Page.BusyPopup.BusyText = IsBusyOriginalMessage;
                }
            });
        }

        /// <summary>
        /// Show Alert
        /// </summary>
        /// <param name="alertMessage"></param>
        public void ShowAlert(string alertMessage) {
            // Uses CrossGlobal.Context rather than this presenter's Context, so an overridden
            // Context isn't used here.
            CrossGlobal.Context.Screen.ShowMessageBox("pop", alertMessage, null, null, "Ok");
        }

        /// <summary>
        /// present a small black message box that disappears after 3 seconds with the given text
        /// </summary>
        /// <param name="message"></param>
        public void ShowInfoMessage(string message, bool persistPastDetach = false)  {
            Context.Screen.RunInGui(() => {
                Page.VwTransientInfoMessageLabel.Text = message;
                Page.VwTransientInfoMessage.ScrollToTop(false);
                Page.VwTransientInfoMessage.IsVisible = true;
                var message2 = message;
                // Unless asked to persist, a detached page has its detach request cleared.
                if ((persistPastDetach == false)
                  && Page.IsDetached) {
                    Page.IsDetachedRequest = false;
                }
                Context.Threading.Delay(3000);
                Context.Screen.RunInGui(() => {
                    // Hidden only if the label still shows this message, so an older timer doesn't
                    // hide a newer message.
                    if (Page.VwTransientInfoMessageLabel.Text == message2) {
                        Page.VwTransientInfoMessage.IsVisible = false;
                    }
                });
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
                var prevVPage = (PrevPresenter.Page);
                // The previous presenter is marked IsExiting while its page is made current.
                // PrevPresenter is null during the switch and restored afterwards.
                PrevPresenter.IsExiting = true;
                PrevPresenter.ScreenRun(delegate {
                    IPagePresenter prevPrevPresenter = PrevPresenter;
                    PrevPresenter = null;
                    Context.Screen.Current = (prevVPage);
                    PrevPresenter = prevPrevPresenter;
                    PrevPresenter.IsExiting = false;
                    if (prevVPage.IsVisible) {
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
                Page.BusyPopup.FastIsVisible = false;
            });
            Context.Logger.Log("Critical Error: " + message, e);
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
                Context.Threading.InvokeInBackground(() => {
                    Context.Screen.RunInGui(() => {
                        page.BusyPopup.FastIsVisible = false;
                        page.Dispose();
                    });
                });
                Page = null;
            }
            if (Model != null) {
                // Only VControls inside enumerable bind properties of M are disposed; other
                // property values are left alone.
                foreach (var p in typeof(M).GetAllBindProperties()) {
                    var value = p.GetValue(Model, null);
                    if (value is IEnumerable<VControl>) {
                        value = value as IEnumerable<VControl>;
                        foreach (var v in ((IEnumerable<VControl>)value)) {
                            v.Dispose();
                        }
                    }
                }
                Model = null;
            }
        }
        #endregion
    }
}
