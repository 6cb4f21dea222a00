using System;
using System.Collections.Generic;
using System.Linq;
using Synotec.Mobile;
using Synotec.Mobile.Abstraction;
using Synotec.Mobile.Presenters;

namespace Tests.UI
{
    /// <summary>
    /// Navigation that records what it is asked to show or hand to the system, and puts a
    /// presenter handed to it on the stack (the pages are WPF, so none is made here). Every view
    /// is registered as shown in the app, but those left out.
    /// </summary>
    public class RecordingNavigation : NavigationBase
    {
        public readonly List<Tuple<AppView, object[]>> Shown = new List<Tuple<AppView, object[]>>();
        public readonly List<string> Handed = new List<string>();

        public RecordingNavigation(params AppView[] leftOut)
        {
            foreach (AppView view in Enum.GetValues(typeof(AppView)))
                if (!leftOut.Contains(view))
                    RegisterView(view, typeof(object));
        }

        public AppView Last => Shown.Last().Item1;

        public object[] LastShown(AppView view) => Shown.Last(s => s.Item1 == view).Item2;

        protected override void NavInternal(ViewMapping mapping, object[] parameters, Action<bool> result)
        {
            Shown.Add(Tuple.Create(mapping.AppView, parameters));
            ScreenStack.Push(new NavigationAction { Presenter = parameters?.FirstOrDefault() as IPagePresenter, AppView = mapping.AppView, Parameters = parameters });
        }

        protected override void NavExternal(AppView toView, object[] parameters, Action<bool> result) { Handed.Add("external:" + toView); }
        public override string OpenNewEmail(string toAddress) { Handed.Add("mailto:" + toAddress); return null; }
        public override string OpenNewSMS(string toNumber) { Handed.Add("sms:" + toNumber); return null; }
        public override string OpenWeb(string webAddress) { lock (Handed) Handed.Add(webAddress); return null; }
        public override string OpenDialer(string phoneNumber) { Handed.Add("tel:" + phoneNumber); return null; }
        public override void LaunchAppForReturn(string url) { }
    }

    /// <summary>
    /// A test of the store with a recording navigation as the program's; the one it replaced
    /// comes back after.
    /// </summary>
    public abstract class NavigationTest : Data.StoreTest
    {
        protected readonly RecordingNavigation nav = new RecordingNavigation();
        readonly NavigationBase before = AppConfig.Navigation;

        protected NavigationTest()
        {
            AppConfig.Navigation = nav;
        }

        public override void Dispose()
        {
            AppConfig.Navigation = before;
            base.Dispose();
        }
    }
}
