/*
 * Wraps the template's WPF browser and reports its loading through delegate fields: Navigating
 * calls OnPageLoadStarted, Navigated calls OnPageLoadFinished, and each also reports progress.
 * Title changes come from the browser's ActiveX object through OnTitleChanged. WebAddress can be
 * set before the template exists; the value is kept and loaded once OnApplyTemplate finds the
 * browser. A malformed address goes to OnPageLoadFailed, and Dispose detaches the handlers that
 * OnApplyTemplate attached.
 */
using SHDocVw;
using System;
using System.Web;
using System.Windows;
using System.Windows.Annotations;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Synotec.Win.UI.Controls
{
    public class WebView:Control, IDisposable
    {
        /// <summary>
        /// Null until OnApplyTemplate has found the browser part.
        /// </summary>
        public System.Windows.Controls.WebBrowser WebBrowser
        {
            get
            {
                return nativeBrowser;
            }
        }

        /// <summary>
        /// Gets the ActiveX browser instance.
        /// </summary>
        /// <value>The ActiveX instance.</value>
        protected object ActiveXInstance
        {
            get
            {
                if (WebBrowser == null)
                    return null;

                // Reflection reads the non-public instance field of the WPF browser that holds its
                // COM object; title events are attached to that object when it is an
                // SHDocVw.WebBrowser.
                return WebBrowser.GetType().GetField("_axIWebBrowser2", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(this.WebBrowser);
            }
        } 
        static WebView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WebView), new FrameworkPropertyMetadata(typeof(WebView)));
        }

        /// <summary>
        /// Each callback is optional: a null one is skipped where it would be called.
        /// </summary>
        public Action OnPageLoadFinished;
        public Action OnPageLoadStarted;
        public Action<String> OnTitleChanged;
        public Action<String> OnPageLoadFailed;
        /// <summary>
        /// The browser tells only start and end: 0 when a page starts loading, 100 when it is in.
        /// </summary>
        public Action<double> OnLoadingProgressChanged;
        /// <summary>
        /// Created once and kept, so the same delegate is added in OnApplyTemplate and removed in
        /// Dispose.
        /// </summary>
        private DWebBrowserEvents2_TitleChangeEventHandler titleChangeHandler;
        private System.Windows.Controls.WebBrowser nativeBrowser;
        private object activeXBrowser;
        /// <summary>
        /// The last value given to WebAddress, kept so it can be loaded when the browser appears.
        /// </summary>
        private string webAddress;

        /// <summary>
        /// The address on show; setting it loads that address.
        /// </summary>
        public string WebAddress
        {
            get
            {
                // The browser's current Source wins, so after following a link the getter returns
                // the new page instead of the value last set.
                if (nativeBrowser != null && nativeBrowser.Source != null)
                {
                    return nativeBrowser.Source.ToString();
                }
                return webAddress;
            }
            set
            {
                webAddress = value;
                // Null is stored but never navigated to.
                if (nativeBrowser != null && value != null)
                {
                    NavigateTo(value);
                }
            }
        }

        /// <summary>
        /// An address that is no URI is reported through OnPageLoadFailed.
        /// </summary>
        private void NavigateTo(string address)
        {
            try
            {
                // Navigate(string) builds a Uri from the text, which is where a malformed address
                // throws UriFormatException.
                nativeBrowser.Navigate(address);
            }
            catch (UriFormatException ex)
            {
                if (this.OnPageLoadFailed != null)
                {
                    this.OnPageLoadFailed(ex.Message);
                }
            }
        }

        public bool CanGoBack()
        {
            return nativeBrowser != null && nativeBrowser.CanGoBack;
        }

        public void GoBack()
        {
            if (CanGoBack())
            {
                nativeBrowser.GoBack();
            }
        }

        public override void OnApplyTemplate()
        {
            // Handlers come off the old browser first, because a reapplied template brings a new
            // one and the old one must not keep calling in.
            if (nativeBrowser != null)
            {
                nativeBrowser.Navigating -= NativeBrowser_Navigating;

                nativeBrowser.Navigated -= NativeBrowser_Navigated;

                activeXBrowser = null;


            }




            nativeBrowser = GetTemplateChild("NativeBrowser") as System.Windows.Controls.WebBrowser;
            if (nativeBrowser != null)
            {
                nativeBrowser.Navigating += NativeBrowser_Navigating;

                nativeBrowser.Navigated += NativeBrowser_Navigated;

                if (titleChangeHandler == null)
                {
                    titleChangeHandler = new DWebBrowserEvents2_TitleChangeEventHandler(ActiveX_TitleChange);
                }

                // Title callbacks only arrive when the ActiveX object is an SHDocVw.WebBrowser;
                // otherwise OnTitleChanged is never called.
                if (this.ActiveXInstance is SHDocVw.WebBrowser)
                {
                    (this.ActiveXInstance as SHDocVw.WebBrowser).TitleChange += titleChangeHandler;
                }

                // An address set before the template existed is loaded now.
                if (webAddress != null)
                {
                    NavigateTo(webAddress);
                }

                base.OnApplyTemplate();
            }
        }

        private void NativeBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if (this.OnPageLoadStarted != null)
            {
                this.OnPageLoadStarted();
            }
            if (this.OnLoadingProgressChanged != null)
            {
                this.OnLoadingProgressChanged(0d);
            }
        }
        private void NativeBrowser_Navigated(object sender, NavigationEventArgs e)
        {
            if (this.OnPageLoadFinished != null)
            {
                this.OnPageLoadFinished();
            }
            if (this.OnLoadingProgressChanged != null)
            {
                this.OnLoadingProgressChanged(100d);
            }
        }

        private void ActiveX_TitleChange(string title)
        {
            if (this.OnTitleChanged != null)
            {
                this.OnTitleChanged(title);
            }
        }

        public void Dispose()
        {
            if (nativeBrowser != null)
            {
                nativeBrowser.Navigating -= NativeBrowser_Navigating;

                nativeBrowser.Navigated -= NativeBrowser_Navigated;
            }
            // The title handler can only be removed while the ActiveX object can still be reached
            // through the browser.
            if (this.ActiveXInstance is SHDocVw.WebBrowser && titleChangeHandler != null)
            {
                (this.ActiveXInstance as SHDocVw.WebBrowser).TitleChange -= titleChangeHandler;
            }
        }
    }
}
