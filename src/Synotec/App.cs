using System.Windows;
using Synotec.Win.UI.Controls;

namespace Synotec
{
    /// <summary>
    /// The WPF application: one per process, started by SingleAppInstanceManager.
    /// </summary>
    public class App : Application
    {
        public new static App Current
        {
            get { return (App)Application.Current; }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Synotec.Mobile.AppConfig.Initialise();
            var shell = new ShellWindow(() => false);
            this.MainWindow = shell;
            shell.Show();
        }

        /// <summary>
        /// Brings the running window to the front.
        /// </summary>
        public void Activate()
        {
            var window = this.MainWindow;
            if (window == null)
            {
                return;
            }
            window.Show();
            if (window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Normal;
            }
            window.Activate();
        }
    }
}
