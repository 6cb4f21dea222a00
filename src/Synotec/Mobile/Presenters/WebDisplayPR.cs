using System;
using System.ServiceModel;
using Synotec.Common;
using Synotec.Common.ServiceModel.Mobile;

namespace Synotec.Mobile.Presenters {
    /// <summary>
    /// Content page for interaction with a web view
    /// </summary>
    public class WebDisplayVPage : Synotec.Mobile.UI.VPage {

        /// <summary>
        /// Web View (Control Interface)
        /// </summary>
        public Synotec.Mobile.UI.VWebView WebView { get; set; }
    }

    /// <summary>
    /// Overriden version of Web Display PR
    /// </summary>
    public class WebDisplayPR : PagePresenterBase<object, Synotec.Mobile.UI.VPage> {
        private string webAddress;
        private bool pageLoading;

        public string WebAddress {
            get { return webAddress; }
            // Setting the address also pushes it to the web view. It must not be set before
            // InitialiseModel has created Page.
            set { webAddress = value; Page.VwWeb.Address = value; }
        }

        public bool isPageLoading {
            get { return pageLoading; }
            set
            {
                // Unchanged values return early, so repeated start or finish events don't repost
                // popup updates. Each real change posts its update to the GUI thread.
                if (pageLoading == value) {
                    return;
                }

                pageLoading = value;
                if (pageLoading) {
                    Context.Screen.RunInGui(() => {
                        SetBusy(false, null);
                    });
                }
                else {
                    Context.Screen.RunInGui(() => {
                        SetBusy(true, Page.Title);
                        SetNavBar();
                    });
                }
            }
        }

        /// <summary>
        /// Initialise, override
        /// </summary>
        /// <param name="parameters"></param>
        protected override void InitialiseModel(object[] parameters) {
            // Parameters are ignored; the address is supplied through WebAddress.
            Model = new object();
            Page = new WebDisplayVPage();
        }

        /// <summary>
        /// Initialise UI layout, override to specify UI layout
        /// </summary>
        protected override void InitialisePage() {
            Page.AddControl(
              Page.VwWeb,
              new object[] { 
                (false),
                (0),
                (false),
                (0),
                (0),
                (0),
                (0)
            },
              true);
            // Handlers are attached once per page. LoadFailed and LoadFinished both clear the
            // loading flag.
            Page.VwWeb.LoadFailed += OnPageLoadFailed;
            Page.VwWeb.LoadStarted += OnPageLoadStarted;
            Page.VwWeb.LoadFinished += OnPageLoadFinished;
            Page.VwWeb.TitleChanged += OnTitleChanged;
            Page.VwWeb.LoadingProgress += OnLoadingProgressChanged;
            // Regaining focus during a load shows the busy popup again with the page title.
            WindowStatus.IsFocused.AddBinding(isFocused => {
                if (isFocused && isPageLoading) {
                    SetBusy(true, Page.Title);
                }
            });
        }

        /// <summary>
        /// Handle back nav tap, overriden 
        /// </summary>
        protected override void NavBackBtnTapped() {
            // Back steps through the web view's history first and leaves the page only when there
            // is none.
            if (Page.VwWeb.CanGoBack) {
                Page.VwWeb.GoBack();
            }
            else {
                ExitPage();
            }
        }

        /// <summary>
        /// Called when navigation error occurs
        /// </summary>
        public void OnPageLoadFailed(string error) {
            isPageLoading = false;
            // A call with three arguments and a bool third binds to the isParallel overload, which
            // appends the standard caption.
            SetBusy(false, null, false);
            SetNavBar();
        }

        /// <summary>
        /// Called when webpage starts to load
        /// </summary>
        public void OnPageLoadStarted() {
            Context.Screen.RunInGui(() => {
                ShowInfoMessage(CrossGlobal.Localise("widget.webdisplay.loadingmessage"), false);
            });
            isPageLoading = true;
        }

        /// <summary>
        /// Called when webpage finsihes loding (including errors!)
        /// </summary>
        public void OnPageLoadFinished() {
            isPageLoading = false;
            SetBusy(false, null, false);
        }

        /// <summary>
        /// Called when the webpage titles changes (title should generally always be used)
        /// </summary>
        /// <param name="pageTitle"></param>
        public void OnTitleChanged(string pageTitle) {
            // Null or empty titles are ignored, so the last non-empty title stays.
            if (!String.IsNullOrEmpty(pageTitle)) {
                Page.Title = pageTitle;
                SetNavBar();
            }
        }

        /// <summary>
        /// Hook to loading progress to update in busy popup
        /// </summary>
        /// <param name="percentage"></param>
        public void OnLoadingProgressChanged(double percentage) {
            // Only a 0% report reacts: it shows the loading message and, if not already busy, the
            // popup. Other percentages are ignored.
            if (percentage == 0) {
                Context.Screen.RunInGui(() => {
                    ShowInfoMessage(CrossGlobal.Localise("widget.webdisplay.loadingmessage"), false);
                    if (IsBusy == false) {
                        SetBusy(true, Page.Title);
                    }
                });
            }
        }
    }
}
