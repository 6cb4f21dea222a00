using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Synotec.Mobile;
using Synotec.Mobile.Abstraction;
using Synotec.Mobile.Presenters.FormWidgets;
using Synotec.Mobile.Presenters;
using Synotec.Mobile.UI.Objects;
using Synotec.Win.Pages;
using Synotec.Win.UI.Controls;

namespace Synotec.Win.Abstraction
{
    /// <summary>
    /// Desktop navigation: every navigation creates a fresh page for its presenter and shows it in
    /// the shell; CurrentView is the presenter's V-page.
    /// </summary>
    public class Navigation : NavigationBase
    {
        /// <summary>
        /// The pages shown, one per screen on the stack (top = showing).
        /// </summary>
        private readonly Stack<ShelledPageBase> _pages = new Stack<ShelledPageBase>();

        public override object CurrentView { get; set; }

        /// <summary>
        /// The shell window pages are shown in.
        /// </summary>
        public ShellWindow Shell { get; set; }

        public override void GoBack()
        {
            // The page on top is detached and the shell goes back to the one below; then the
            // screen is popped, exited, and any pending redirect runs.
            if (_pages.Count > 0)
            {
                _pages.Pop().DetachPage();
                if (Shell != null && Shell.CanPopPage)
                    Shell.PopPage();
            }

            base.GoBack();

            var current = CurrentPresenter;
            if (current != null)
            {
                CurrentView = current.VPage;
                // The page gone back to is again the one whose content changes are shown.
                VPageRoot.Instance.Current = current.VPage;
                if (_pages.Count > 0)
                    _pages.Peek().PageWillAppear();
                current.OnResume();
            }
        }

        public override void LogOut(string alertMessage)
        {
            Dictionary<int, Action<int>> actions = new Dictionary<int, Action<int>>();
            actions.Add(
                0,
                (o) =>
                {
                    // Every page is dropped from the shell before the base exits the screens
                    // and opens the sign-in screen.
                    while (_pages.Count > 0)
                        _pages.Pop().DetachPage();
                    Shell?.PopAllPages();
                    base.LogOut(alertMessage);
                });

            // Runs on the UI thread, where the shell's pages live.
            var context = AppConfig.Context;
            if (context != null)
                context.QueueOnUiThread(() => actions[0](0));
            else
                actions[0](0);
        }

        void CloseApp(int a)
        {
            // Application.Shutdown must be called on the thread that owns Application.Current.
            Application.Current.Shutdown();
        }

        protected override void NavInternal(ViewMapping mapping, object[] parameters, Action<bool> result)
        {
            // The chosen type needs a public parameterless constructor and must be a
            // ShelledPageBase, or creation or the cast throws.
            Type viewType = mapping.ChooseView();

                // The presenter handed in as the first parameter is shown; otherwise one of the
                // registered presenter type is created.
                IPagePresenter presenter = parameters != null && parameters.Length > 0 ? parameters[0] as IPagePresenter : null;
                if (presenter == null)
                    presenter = (IPagePresenter)Activator.CreateInstance(mapping.PresenterType);
                if (presenter.Context == null)
                    presenter.Context = AppConfig.Context;

                // A second parameter of false replaces the screen on top instead of stacking on it.
                bool addToStack = !(parameters != null && parameters.Length > 1 && parameters[1] is bool && !(bool)parameters[1]);

                ShelledPageBase view = null;
                view = (ShelledPageBase)Activator.CreateInstance(viewType);

                if (!addToStack && ScreenStack.Count > 0)
                {
                    ScreenStack.Pop().Exit();
                    if (_pages.Count > 0)
                        _pages.Pop().DetachPage();
                }

                if (presenter.VPage == null)
                    presenter.Initialise(parameters);

                view.AttachPresenter(presenter);
                ScreenStack.Push(new NavigationAction { Presenter = presenter, AppView = mapping.AppView, Parameters = parameters });
                _pages.Push(view);

                // The page is published and handed to the shell, which shows it with its nav bar.
                CurrentView = presenter.VPage;
                if (addToStack)
                    Shell?.PushPage(view);
                else
                    Shell?.ReplacePage(view);
                view.PageWillAppear();
                presenter.OnResume();

                // result is only reached on success; an exception from creation or a cast
                // propagates and result is never called.
                result?.Invoke(true);
        }

        protected override void NavExternal(AppView toView, object[] parameters, Action<bool> result)
        {
                // A view registered without a page type is shown by the system: its first
                // parameter is the address handed to the system's handler.
                var address = parameters != null && parameters.Length > 0 ? parameters[0] as string : null;
                var widget = parameters != null && parameters.Length > 0 ? parameters[0] as IBinaryWidgetPR : null;
                var shown = (address != null || widget != null) && ShowExternalView(toView, parameters);

                result?.Invoke(shown);
        }

        void HideExternalView(Type a)
        {

        }

        bool ShowExternalView(AppView a, object[] b)
        {
            // A form widget asking for a file gets one the user picks; the desktop has no
            // recorder, so a capture picks a recorded file too.
            var widget = b[0] as IBinaryWidgetPR;
            if (widget == null)
                return OpenWeb((string)b[0]) == null;
            var name = a.ToString();
            var dialog = new Microsoft.Win32.OpenFileDialog { Title = widget.GetTitle(), Multiselect = false };
            if (name.StartsWith("ExtAudio"))
                dialog.Filter = "Audio|*.mp3;*.wav;*.m4a;*.wma;*.aac|All files|*.*";
            else if (name.StartsWith("ExtVideo"))
                dialog.Filter = "Video|*.mp4;*.avi;*.wmv;*.mov|All files|*.*";
            else if (name.StartsWith("ExtImage"))
                dialog.Filter = "Images|*.jpg;*.jpeg;*.png;*.bmp;*.gif|All files|*.*";
            var chosen = dialog.ShowDialog() == true ? dialog.FileName : null;
            widget.SetBinaryData(chosen);
            return chosen != null;
        }

        /// <summary>
        /// Hands the address to the system's handler for it; returns null once handed on, else
        /// the error text.
        /// </summary>
        string OpenWithShell(string address)
        {
            try
            {
                Process.Start(new ProcessStartInfo(address) { UseShellExecute = true });
                return null;
            }
            catch (Exception e)
            {
                AppConfig.Logger?.Error("Unable to open " + address, e);
                return e.Message;
            }
        }

        public override string OpenNewEmail(string toAddress)
        {
            return OpenWithShell("mailto:" + toAddress);
        }

        public override string OpenNewSMS(string toNumber)
        {
            return OpenWithShell("sms:" + toNumber);
        }

        public override string OpenWeb(string webAddress)
        {
            return OpenWithShell(webAddress);
        }

        public override string OpenDialer(string phoneNumber)
        {
            return OpenWithShell("tel:" + phoneNumber);
        }

        public override void LaunchAppForReturn(string url)
        {
        }
    }
}
