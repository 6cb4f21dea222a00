using System;
using System.Linq;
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

        /// <summary>
        /// The web page's title, shown in the nav bar and the busy popup.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// The web view's events, history and address, as the presenter names them.
        /// </summary>
        public WebDisplayView VwWeb => WebView == null ? null : new WebDisplayView(WebView);

        /// <summary>
        /// Lays a control out on the page; with fill it takes the page's whole width and height.
        /// The layout values (the mobile layout's flags, sizes and margins) have no part on the
        /// desktop, where the page's XAML places the control.
        /// </summary>
        public void AddControl(WebDisplayView control, object[] layout, bool fill) {
            if (fill)
                control.Fill();
        }
    }

    /// <summary>
    /// Overriden version of Web Display PR
    /// </summary>
    public class WebDisplayPR : PagePresenterBase<object, WebDisplayVPage> {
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
                        SetBusy(true, Page.Title);
                    });
                }
                else {
                    Context.Screen.RunInGui(() => {
                        SetBusy(false, null);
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
            // The first text parameter is the address (a web address or a local HTML file); it
            // can also be supplied later through WebAddress.
            Model = new object();
            Page = new WebDisplayVPage();
            webAddress = parameters?.OfType<string>().FirstOrDefault() ?? webAddress;
        }

        /// <summary>
        /// Initialise UI layout, override to specify UI layout
        /// </summary>
        protected override void InitialisePage() {
            // The web view is the page's WebView element (joined by name when the page is
            // attached).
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
        }

        /// <summary>
        /// Called when the window regains focus: during a load the busy popup shows again with
        /// the page title.
        /// </summary>
        public void OnFocused() {
            if (isPageLoading) {
                SetBusy(true, Page.Title);
            }
        }

        /// <summary>
        /// Refresh the nav bar: its title is the web page's title.
        /// </summary>
        protected override void SetNavBar() {
            var title = Page?.Title ?? Title;
            if (Page?.NavBar?.Title != null && title != null)
                Page.NavBar.Title.Text = title;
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
                ShowInfoMessage(Synotec.Resources.Strings.WebDisplay_Loading, false);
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
                    ShowInfoMessage(Synotec.Resources.Strings.WebDisplay_Loading, false);
                    if (IsBusy == false) {
                        SetBusy(true, Page.Title);
                    }
                });
            }
        }
    }
}
