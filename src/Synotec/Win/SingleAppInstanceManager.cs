using System.Windows;
using Synotec.Mobile.UI;

namespace Synotec.Win
{
    public class SingleAppInstanceManager : Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase
    {
        private App app;

        public SingleAppInstanceManager()
        {
            this.IsSingleInstance = true;
        }

        /// <summary>
        /// Returning true lets the framework go on into its run step; false would end startup here.
        /// The WPF application runs here until it exits, so startup ends after it.
        /// </summary>
        protected override bool OnStartup(Microsoft.VisualBasic.ApplicationServices.StartupEventArgs eventArgs)
        {            
            // The link scheme of the sign-in's redirect address (LoginPR) starts this program with
            // the link, for this Windows user.
            using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Classes\" + Synotec.Mobile.AppConfig.AppCode))
                key.SetValue("URL Protocol", "");
            using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Classes\" + Synotec.Mobile.AppConfig.AppCode + @"\shell\open\command"))
                key.SetValue("", "\"" + System.Environment.ProcessPath + "\" \"%1\"");
            this.app = new App();
            this.app.Run();
            return false;
        }

        /// <summary>
        /// Runs in the already open instance when a later launch is passed to it, on the thread
        /// that listens for launches: the work goes to the app's UI thread.
        /// </summary>
        protected override void OnStartupNextInstance(Microsoft.VisualBasic.ApplicationServices.StartupNextInstanceEventArgs eventArgs)
        {
            this.app.Dispatcher.Invoke(() =>
            {
                this.app.Activate();
                // A link the later launch was started with (an app link, the sign-in provider's
                // answer) goes to the screen on top, else to navigation.
                var navigation = Synotec.Mobile.AppConfig.Navigation;
                if (eventArgs.CommandLine.Count > 0 && navigation != null)
                {
                    var url = eventArgs.CommandLine[0];
                    if (navigation.CurrentPresenter == null || !navigation.CurrentPresenter.OnIncomingAppLink(url))
                        navigation.HandleIncomingAppLink(url);
                }
            });
        }
    }
}
