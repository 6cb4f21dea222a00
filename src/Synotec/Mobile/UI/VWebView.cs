/*
 * Wraps a native WebView control so page addresses, navigation and page-load notifications can be
 * driven through this widget. Before Attach, every member works only on the local fields or does
 * nothing. Attach then sends the stored address and subscribes handlers to five native events.
 * Three of those handlers pass through loop-guarded private methods, and the other two go straight
 * to the public virtual callbacks. Each callback invokes its optional Action property.
 * SetNativeProperty and CallNative resolve work from the caller's member name, and Detach removes
 * the same five handlers.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using Synotec.Win.UI.Controls;

namespace Synotec.Mobile.UI
{
    /// <summary>
    /// A WebView Widget.
    /// </summary>
    public class VWebView : VVisualElement
    {
        // Names SetNativeProperty and CallNative answer to.
        enum Properties { WebAddress, CanShowBusyOverlay }
        /// <summary>
        /// CallNative matches these against the caller name after dropping its first four
        /// characters, so a caller named with any four-character prefix followed by, for example,
        /// OnTitleChanged selects that case. The private handlers also use these names as their
        /// loop-guard keys.
        /// </summary>
        enum SupportedEvents { OnLoadFailed, OnLoadStarted, OnLoadCompleted, OnLoadProgressChanged, OnTitleChanged }
        /// <summary>
        /// These are matched against the whole caller name, with no prefix dropped.
        /// </summary>
        enum WebMethodes { CanGoBack, GoBack }

        // Properties
        string _WebAddress;

        /// <summary>
        /// Leaves NativeElement unset, so until Attach the properties only read and write their
        /// backing fields.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public VWebView()
        {
        }

        /// <summary>
        /// Gets or sets the web page to be loaded.
        /// </summary>
        /// <value>The web address.</value>
        public string WebAddress
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// While attached, the value comes from the native view. Navigations made through
				// LoadUrl or NavigateTo therefore show up here, but they are not copied into
				// _WebAddress, which is what is returned after a release or before Attach.
				if (IsReleased || !(NativeElement is WebView))
					return _WebAddress;

				return ((WebView)NativeElement).WebAddress;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// Once released, assignments are dropped and the stored address stays as it was.
				if (IsReleased)
					return;

				_WebAddress = value;
                // Null is stored but not sent, so the page already in the native view stays
                // loaded. Before Attach the address is only stored; Attach sends it.
                if(_WebAddress != null && NativeElement is WebView)
                {
                	((WebView)NativeElement).WebAddress = _WebAddress;
				}
            }
        }

        /// <summary>
        /// Starts true. Only the private setter changes it, and within this class SetNativeProperty
        /// only ever sets it to false.
        /// </summary>
        bool _CanShowBusyOverlay = true;

        /// <summary>
        /// Gets or sets a value indicating whether can show busy overlay.
        /// </summary>
        /// <value>
        /// <c>true</c> if can show busy overlay; otherwise, <c>false</c>.
        /// </value>
        public bool CanShowBusyOverlay
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Both branches return the field; the native view is never consulted for this
                // value.
                if (IsReleased || !(NativeElement is WebView))
                    return _CanShowBusyOverlay;

                return _CanShowBusyOverlay;
            }
            // Private, so callers outside this class cannot turn the overlay flag back on.
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                if (IsReleased)
                    return;

                _CanShowBusyOverlay = value;
            }
        }

        /// <summary>
        /// Gets or sets called when the page has failed in loading.
        /// </summary>
        /// <value>The page load fail.</value>
        public Action<string> PageLoadFailed
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Call-back for PageLoadFailed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void OnPageLoadFailed(string error)
        {
            // The native failure message is passed on unchanged. With no handler assigned, the
            // call does nothing.
            if (PageLoadFailed != null) PageLoadFailed(error);
        }

        /// <summary>
        /// Gets or sets called when the page is starting to load.
        /// </summary>
        /// <value>The page load start.</value>
        public Action PageLoadStarted
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Call-back for PageLoadStarted.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void OnPageLoadStarted()
        {
            if (PageLoadStarted != null) PageLoadStarted();
        }

        /// <summary>
        /// Gets or sets called when the page is finished loading.
        /// </summary>
        /// <value>The page load end.</value>
        public Action PageLoadFinished
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Call-back for PageLoadFinished.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void OnPageLoadFinished()
        {
            if (PageLoadFinished != null) PageLoadFinished();
        }

        /// <summary>
        /// Gets or sets called when the title is chanaged.
        /// </summary>
        /// <value>The title changed.</value>
        public Action<string> TitleChanged
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Call-back for TitleChanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void OnTitleChanged(string pageTitle)
        {
            if (TitleChanged != null) TitleChanged(pageTitle);
        }

        /// <summary>
        /// Gets or sets called when the loading progress has changed.
        /// </summary>
        /// <value>The loading progress changed.</value>
        public Action<double> LoadingProgressChanged
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Call-back for  Event LoadingProgressChanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void OnLoadingProgressChanged(double percentage)
        {
            if (LoadingProgressChanged != null) LoadingProgressChanged(percentage);
        }

        /// <summary>
        /// Gets the internal, native instance being wrapped.
        /// </summary>
        /// <returns>The native.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public new WebView ToNative()
        {
            // Returns null before Attach, and throws if the attached element is not a WebView.
            return (WebView)NativeElement;
        }

        /// <summary>
        /// Initializes the native widget.
        /// </summary>
        /// <param name="element">The native object to wrap.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Attach(System.Windows.FrameworkElement element)
        {
            // Creates native element
            NativeElement = element;

            // A released wrapper still records the element, but it subscribes nothing and raises
            // no Attached.
            if (!IsReleased)
            {
                var aEl = NativeElement as WebView;
                // NativeElement was already assigned above, so after this throw the wrapper keeps
                // referencing the wrong element.
                if (aEl == null) throw new Exception("'WebView' cannot be derived from referenced native element");

                // Sends an address that was stored before Attach; with none stored, the native
                // view keeps whatever it already shows.
                if (_WebAddress != null)
                {
                    aEl.WebAddress = _WebAddress;
                }

                //Registers local event to handler
                aEl.OnPageLoadFailed += OnLoadFailed;
                // OnPageLoadstarted, with a lower-case s, is the private guarded handler, distinct
                // from the public virtual OnPageLoadStarted it calls.
                aEl.OnPageLoadStarted += OnPageLoadstarted;
                aEl.OnPageLoadFinished += OnPageLoadCompleted;
                // These two are bound directly to the public virtual callbacks, so they have no
                // loop guard.
                aEl.OnLoadingProgressChanged += OnLoadingProgressChanged;
                aEl.OnTitleChanged += OnTitleChanged;

                // Raised only after every handler is in place, so listeners see a fully wired
                // element.
                RaiseAttached(element);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void NavigateTo(string url)
        {
            // Changes only the native view; _WebAddress is left as it was.
            if (!IsReleased && NativeElement is WebView)
            {
                ((WebView)NativeElement).WebAddress = url;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool SetNativeProperty([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            // Unattached, released or wrong-typed elements fall through to return false.
            if (!IsReleased && NativeElement is WebView aEl)
            {
                if (Enum.TryParse(propertyName, out Properties aProperty))
                {
                    switch (aProperty)
                    {
                        case Properties.WebAddress:
                            if (!AvoidLoopCall(propertyName))
                            {
                                // WebAddress reads from the native view while attached, so this
                                // sends the view its own current address again. The guard stops a
                                // re-entrant call for the same property from repeating it.
                                NavigateTo(WebAddress);

                                ExitAvoidLoopCall(propertyName);
                            }
                            return true;
                        case Properties.CanShowBusyOverlay:
                            if (!AvoidLoopCall(propertyName))
                            {
                                // Always writes false, whatever the flag held before.
                                CanShowBusyOverlay = false;
                                ExitAvoidLoopCall(propertyName);
                            }
                            return true;
                    }
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool CallNative(object[] parameters, [System.Runtime.CompilerServices.CallerMemberName] string methodName = "")
        {
            if (!IsReleased && NativeElement is WebView)
            {
                // Each event case looks up a public method by name on WebView and invokes it with
                // no arguments.
                Type type = typeof(WebView);

                if (methodName.Length > 4 && Enum.TryParse(methodName.Substring(4), out SupportedEvents eve))
                {
                    switch (eve)
                    {

                        case SupportedEvents.OnLoadFailed:
                            // The enum name and the native method name differ here: OnLoadFailed
                            // selects OnPageLoadFailed.
                            System.Reflection.MethodInfo onLoadFailed = type.GetMethod("OnPageLoadFailed");
                            onLoadFailed.Invoke(NativeElement, null);
                            return true;

                        case SupportedEvents.OnLoadStarted:
                            System.Reflection.MethodInfo onPageLoadStarted = type.GetMethod("OnPageLoadStarted");
                            onPageLoadStarted.Invoke(NativeElement, null);
                            return true;

                        case SupportedEvents.OnLoadCompleted:
                            // OnLoadCompleted selects the native OnPageLoadCompleted.
                            System.Reflection.MethodInfo onLoadCompleted = type.GetMethod("OnPageLoadCompleted");
                            onLoadCompleted.Invoke(NativeElement, null);
                            return true;

                        case SupportedEvents.OnLoadProgressChanged:
                            System.Reflection.MethodInfo onLoadProgressChanged = type.GetMethod("OnLoadingProgressChanged");
                            onLoadProgressChanged.Invoke(NativeElement, null);
                            return true;

                        case SupportedEvents.OnTitleChanged:
                            System.Reflection.MethodInfo onTitleChanged = type.GetMethod("OnTitleChanged");
                            onTitleChanged.Invoke(NativeElement, null);
                            return true;
                    }
                }

                if (Enum.TryParse(methodName, out WebMethodes method))
                {
                    switch (method)
                    {
                        case WebMethodes.CanGoBack:
                            ((WebView)NativeElement).CanGoBack();
                            return true;
                        case WebMethodes.GoBack:
                            ((WebView)NativeElement).GoBack();
                            return true;
                    }
                }
            }
            // Reached when the wrapper is released or unattached, or when the name matches neither
            // enum.
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Detach()
        {
            // The five handlers Attach registered are removed, then the detach is announced.
            if (!IsReleased)
            {
                // If the wrapper is released or not holding a WebView, nothing is unsubscribed and
                // no Detached is raised. NativeElement is not cleared in either case.
                var aElement = NativeElement as WebView;
                if (aElement != null)
                {
                    // The same method groups used in Attach are removed, so each -= matches its
                    // earlier +=.
                    aElement.OnPageLoadFailed -= OnLoadFailed;
                    aElement.OnPageLoadStarted -= OnPageLoadstarted;
                    aElement.OnPageLoadFinished -= OnPageLoadCompleted;
                    aElement.OnLoadingProgressChanged -= OnLoadingProgressChanged;
                    aElement.OnTitleChanged -= OnTitleChanged;
                    RaiseDetached();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadUrl(string url)
        {
            // Does the same as NavigateTo but is public, and it likewise leaves _WebAddress
            // unchanged.
            if (!IsReleased && NativeElement is WebView)
            {
                ((WebView)NativeElement).WebAddress = url;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool CanGoBack()
        {
            if (!IsReleased && NativeElement is WebView)
            {
                return ((WebView)NativeElement).CanGoBack();
            }

            // An unattached or released wrapper reports that there is no history to go back to.
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void GoBack()
        {
            if (!IsReleased && NativeElement is WebView)
            {
                ((WebView)NativeElement).GoBack();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnPageLoadstarted()
        {
            // If this key is already active, the event is dropped without notifying; otherwise
            // OnPageLoadStarted runs and the key is released.
            if (AvoidLoopCall("OnLoadStarted")) return;
            OnPageLoadStarted();
            ExitAvoidLoopCall("OnLoadStarted");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnPageLoadCompleted()
        {
            if (AvoidLoopCall("OnLoadCompleted")) return;
            // Forwards the native finish event to OnPageLoadFinished under the OnLoadCompleted
            // key.
            OnPageLoadFinished();
            ExitAvoidLoopCall("OnLoadCompleted");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnLoadFailed(string msg)
        {
            // Guarded by the OnLoadFailed key, then passes the native message to OnPageLoadFailed.
            if (AvoidLoopCall("OnLoadFailed")) return;
            OnPageLoadFailed(msg);
            ExitAvoidLoopCall("OnLoadFailed");
        }


    }
}
