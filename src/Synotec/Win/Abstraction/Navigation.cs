using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Synotec.Mobile.Abstraction;
using Synotec.Win.Pages.Forms;

namespace Synotec.Win.Abstraction
{
    /// <summary>
    /// Desktop navigation: every navigation creates a fresh control and publishes it through
    /// CurrentView.
    /// </summary>
    public class Navigation : NavigationBase
    {
        public override object CurrentView { get; set; }

        public override void GoBack()
        {

        }

        public override void LogOut(string alertMessage)
        {
            Dictionary<int, Action<int>> actions = new Dictionary<int, Action<int>>();
            actions.Add(
                0,
                (o) =>
                {
                    
                });
        }

        void CloseApp(int a)
        {
            // Application.Shutdown must be called on the thread that owns Application.Current.
            Application.Current.Shutdown();
        }

        protected override void NavInternal(ViewMapping mapping, object[] parameters, Action<bool> result)
        {
            // The chosen type needs a public parameterless constructor and must be a Control that
            // implements IView, or creation or the casts throw.
            Type viewType = mapping.ChooseView();

                Control view = null;
                view = (Control)Activator.CreateInstance(viewType);

                ((IView)view).Parameters = parameters;
                // Parameters are assigned before the view is published, so anything reading
                // CurrentView sees them already set.
                CurrentView = view;

                // result is only reached on success; an exception from creation or a cast
                // propagates and result is never called.
                result(true);
        }

        protected override void NavExternal(AppView toView, object[] parameters, Action<bool> result)
        {
                // A new instance of toView's own type is created; toView itself is not shown, only
                // used for its type and its Navigation.
                Type viewType = toView.GetType();

                Control view = null;
                view = (Control)Activator.CreateInstance(viewType);

                ((IView)view).Parameters = parameters;
                toView.Navigation.CurrentView = view;

                result(true);
        }

        void HideExternalView(Type a)
        {

        }

        bool ShowExternalView(AppView a, object[] b)
        {
            return true;
        }

        public override string OpenNewEmail(string toAddress)
        {
            return null;
        }

        public override string OpenNewSMS(string toNumber)
        {
            return null;
        }

        public override string OpenWeb(string webAddress)
        {
            return null;
        }

        public override string OpenDialer(string phoneNumber)
        {
            return null;
        }

        public override void LaunchAppForReturn(string url)
        {
        }
    }
}
