using Synotec.Mobile.UI.Objects;
using Synotec.Win.Pages;
using Synotec.Win.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Synotec.Mobile.UI
{
    /// <summary>
    /// Page-level element that owns the page's dialogs, loading indicator, toast and nav bar, and
    /// forwards content changes to the page root.
    /// </summary>
    public abstract class VPage : VElement
    {
        private ShelledPageBase _shell = null;

        private VDialogBox _Dialog = null;

        /// <summary>
        /// <para>
        /// Gets the dialog used to
        /// display alert dialog boxes
        /// on this page...
        /// </para>
        /// </summary>
        public VDialogBox Dialog
        {
            get
            {
                return _Dialog;
            }

            private set
            {
                _Dialog = value;
            }
        }



        private VInputDialogBox _InputDialog = null;

        /// <summary>
        /// <para>
        /// Gets the dialog used to
        /// display the input dialog
        /// box on this page...
        /// </para>
        /// </summary>
        public VInputDialogBox InputDialog
        {
            get
            {
                return _InputDialog;
            }

            private set
            {
                _InputDialog = value;
            }
        }



        private VLoadingIndicator _LoadingIndicator = null;

        /// <summary>
        /// <para>
        /// Gets the loading indicator used
        /// to display various loading states
        /// on this page...
        /// </para>
        /// </summary>
        public VLoadingIndicator LoadingIndicator
        {
            get
            {
                return _LoadingIndicator;
            }

            private set
            {
                _LoadingIndicator = value;
            }
        }



        private VToast _Toast = null;

        public VToast Toast
        {
            get
            {
                return _Toast;
            }

            private set
            {
                _Toast = value;
            }
        }



        private VNavBar _NavBar = null;

        /// <summary>
        /// <para>
        /// Gets or sets the navigation bar
        /// on this page...
        /// </para>
        /// </summary>
        public VNavBar NavBar
        {
            get
            {
                return _NavBar;
            }
            set
            {
                _NavBar = value;
            }
        }



        /// <summary>
        /// Stored only. Assigning a gradient raises no property notification.
        /// </summary>
        private List<VGradientPoint> _Bg = null;

        /// <summary>
        /// <para>
        /// Gets or sets the page's linear gradient...
        /// </para>
        /// </summary>
        public List<VGradientPoint> BgGradient
        {
            get
            {
                return _Bg;
            }
            set
            {
                _Bg = value;
            }
        }
        
        private VLayout _Content = null;

        public VLayout Content
        {
            get
            {
                return _Content;
            }

            protected set
            {
                _Content = value;
            }
        }

        Action _ContentChanged = null;

        public Action ContentChanged
        {
            get
            {
                return _ContentChanged;
            }

            set
            {
                _ContentChanged = value;
            }
        }

        Action _AttachTabs = null;

        public Action AttachTabs
        {
            get
            {
                return _AttachTabs;
            }
            set
            {
                _AttachTabs = value;
            }
        }



        /// <summary>
        /// <para>
        /// Attaches this VPage
        /// to a Pages.BasePage object...
        /// </para>
        /// </summary>
        /// <param name="page">
        /// <para>
        /// A Pages.BasePage object which
        /// this VPage will be bound to...
        /// </para>
        /// </param>
        public void Attach(ShelledPageBase page)
        {
            //if page is null, just return...
            if (page == null)
                return;

            //set internal page to passed-in page...
            _shell = page;

            //join each V element of this page to the page element
            //named after its property (x:Name in the page's XAML)...
            Join(this, page, new HashSet<VElement>());

            //the nav bar, dialogs, loading indicator and toast
            //are shown by the shell window...
            var shell = Application.Current?.MainWindow as ShellWindow;
            if (shell != null)
            {
                NavBar?.Attach(shell);
                LoadingIndicator.Attach(shell);
                Toast.Attach(shell);
                Dialog.Attach(shell);
                InputDialog.Attach(shell);
            }

            VPageRoot.Instance.Current = this;
            IsAttached = true;

            //set VPage's 'PropertySet' hook to layout's
            //'PropertySet' so that all property operations
            //on pages are invoked automatically...
            base.PropertySet = delegate (string propertyName, bool skipNativeSetProperty)
            {
                // The hook exists only after a non-null Attach. Property sets made before then do
                // not go through it.
                base.OnPropertySet(propertyName, skipNativeSetProperty);
            };
        }



        /// <summary>
        /// Attaches each V element property of holder to the page element of the same name, then
        /// does the same inside each layout among them (layouts hold named elements too).
        /// </summary>
        private void Join(VElement holder, ShelledPageBase page, HashSet<VElement> joined, string prefix = "")
        {
            foreach (var property in VPropertyManager.GetPropertiesOfType(holder, typeof(VVisualElement)))
            {
                var element = property.GetValue(holder) as VVisualElement;
                if (element == null || element is VNavBar || property.GetCustomAttribute<IgnoreStateAttribute>() != null || !joined.Add(element))
                    continue;

                // An element already on that page element stays as it is, so attaching the page
                // again (back to it) only re-attaches the shell parts.
                // Inside a layout the page names an element after the layout too ("TasksLayout_Icon").
                var native = (page.FindName(prefix + property.Name) ?? page.FindName(property.Name)) as FrameworkElement;
                if (native != null && element.ToNative() != native)
                {
                    element.Page = this;
                    element.Attach(native);
                }

                if (element is VLayout)
                    Join(element, page, joined, prefix + property.Name + "_");
            }
        }

        protected override bool CallNative(object[] parameters, [CallerMemberName] string methodName = "")
        {
            // Returns false before Attach and after Detach, so calls are not handled in those
            // states.
            if (_shell == null)
                return false;

            //use Strategy pattern...binds all properties...
            switch (methodName)
            {
                // Handled here without reaching the base. The parameters are ignored and a null
                // handler is skipped.
                case nameof(ContentChanged):
                    ContentChanged?.Invoke(); //does nothing if no handler is set...
                    return true;
            }

            //if here, then property has not been handled...
            return base.CallNative(parameters, methodName);
        }

        public VPage()
        {
            // Each new VPage replaces the instances held in GlobalControls, so GlobalControls always
            // refers to the most recently constructed page's indicator and toast.
            GlobalControls.LoadingIndicator = new VLoadingIndicator();
            LoadingIndicator = GlobalControls.LoadingIndicator;

            GlobalControls.Toast = new VToast();
            Toast = GlobalControls.Toast;

            Dialog = new VDialogBox();
            InputDialog = new VInputDialogBox();
            NavBar = new VNavBar()
            {
                Title = new VLabel(),
                TitleImage = new VImage(),
                BackBtn = new VButton() { Text = "Back" },
                LeftBtn0 = new VButton(),
                RightBtn0 = new VButton(),
                RightBtn1 = new VButton()
            };

            UIPath = UIPath.CreateRoot(this);
            CreateElements();
        }

        /// <summary>
        /// Sets the nav bar title.
        /// </summary>
        public VPage(string title) : this()
        {
            NavBar.Title.Text = title;
        }

        /// <summary>
        /// Gives each V element property that a page subclass leaves empty a new element of its
        /// type, so presenters can set them up before the page is attached.
        /// </summary>
        private void CreateElements()
        {
            foreach (var property in VPropertyManager.GetPropertiesOfType(this, typeof(VElement)))
            {
                var type = property.PropertyType;
                if (property.GetSetMethod() == null || property.GetCustomAttribute<IgnoreStateAttribute>() != null || type.IsAbstract || typeof(VPage).IsAssignableFrom(type)
                    || type.GetConstructor(Type.EmptyTypes) == null || property.GetValue(this) != null)
                    continue;

                var element = (VElement)Activator.CreateInstance(type);
                element.ScreenMappingName = property.Name;
                element.Page = this;
                element.UpdatePath(this);
                property.SetValue(this, element);
            }
        }

        public bool IsVisible { get; set; } = true;

        /// <summary>
        /// The attached page's size; 0 before Attach.
        /// </summary>
        public double Width
        {
            get { return _shell == null ? 0 : _shell.ActualWidth; }
        }

        public double Height
        {
            get { return _shell == null ? 0 : _shell.ActualHeight; }
        }

        /// <summary>
        /// The text box being edited on this page.
        /// </summary>
        [IgnoreState]
        public VTextBox ActiveEditor { get; set; }

        /// <summary>
        /// <para>
        /// Invoked by native bridge when new content is set...
        /// </para>
        /// </summary>
        public virtual void OnContentChanged(VLayout newView, VTransitionAnimation animation)
        {
            // Navigation goes through the VPageRoot singleton rather than this page's shell, so it
            // does not depend on this page being attached.
            Content = newView;
            VPageRoot.Instance.NavigateToLayout(newView, animation);
        }

        /// <summary>
        /// <para>
        /// Detaches itself from the platform-specific UI element 
        /// it's bound to by removing it altogether...
        /// </para>
        /// </summary>
        public override void Detach()
        {
            //can't detach if shell is null...
            if (this._shell == null)
                return;

            //to detach a page, just set its shell to null...
            _shell = null;
            IsAttached = false;
        }
    }
}
