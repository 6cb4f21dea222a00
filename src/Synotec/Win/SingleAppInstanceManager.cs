using System.Windows;
using Synotec.Mobile.UI;

namespace Synotec.Win
{
    public class SingleAppInstanceManager : Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase
    {
        private App app;

        public SingleAppInstanceManager()
        {
        }

        /// <summary>
        /// Returning true lets the framework go on into its run step; false would end startup here.
        /// </summary>
        protected override bool OnStartup(Microsoft.VisualBasic.ApplicationServices.StartupEventArgs eventArgs)
        {            
            return true;
        }

        /// <summary>
        /// Runs in the already open instance when a later launch is passed to it.
        /// </summary>
        protected override void OnStartupNextInstance(Microsoft.VisualBasic.ApplicationServices.StartupNextInstanceEventArgs eventArgs)
        {
        }
    }
}
