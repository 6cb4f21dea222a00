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
            this.app = new App();
            this.app.Run();
            return false;
        }

        /// <summary>
        /// Runs in the already open instance when a later launch is passed to it.
        /// </summary>
        protected override void OnStartupNextInstance(Microsoft.VisualBasic.ApplicationServices.StartupNextInstanceEventArgs eventArgs)
        {
            this.app.Activate();
            // A link the later launch was started with (an app link, the sign-in provider's answer)
            // goes to the screen on top, else to navigation.
            var navigation = Synotec.Mobile.AppConfig.Navigation;
            if (eventArgs.CommandLine.Count > 0 && navigation != null)
            {
                var url = eventArgs.CommandLine[0];
                if (navigation.CurrentPresenter == null || !navigation.CurrentPresenter.OnIncomingAppLink(url))
                    navigation.HandleIncomingAppLink(url);
            }
        }
    }
}
