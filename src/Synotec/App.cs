using System.Linq;
using System.Windows;
using Synotec.Common;
using Synotec.Mobile;
using Synotec.Mobile.Abstraction;
using Synotec.Mobile.Presenters;
using Synotec.Win.Abstraction;
using Synotec.Win.Pages;
using Synotec.Win.UI.Controls;
using TinyMessenger;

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
            InitialiseServices(shell);
            shell.Show();

            // The sign-in screen, or the start screen of a user already signed in.
            AppConfig.Navigation.Start(NavigationBase.DefaultParameters);
        }

        /// <summary>
        /// Sets up what AppConfig holds for the user interface: the UI context, the services, the
        /// message hub, the recorder, and the navigation with its views.
        /// </summary>
        private void InitialiseServices(ShellWindow shell)
        {
            AppConfig.Context = new ContextWin(this.Dispatcher);
            AppConfig.MessengerHub = new TinyMessengerHub();
            AppConfig.Logger = new Logger();
            AppConfig.Recorder = new AppRecorder();
            AppConfig.DeviceInfo = new Device();
            AppConfig.Geo = new Geo();
            AppConfig.Styles = new Styles();
            AppConfig.UploadService = new UploadService();
            AppConfig.DownloadService = new DownloadService();

            // The texts: the stored translations, with the built-in English ("English.ini", every
            // text its default) always among them, in the language chosen in the settings, else the
            // device's language where there is one.
            if (!StoredTranslation.GetAll().Any(t => t.Name == "English.ini"))
                StoredTranslation.Save("{}", "English.ini");
            var strings = new AppStrings();
            strings.LoadTranslations();
            strings.SetTranslation(AppConfig.Settings.CurrentTranslation);
            AppStrings.SetCurrent(strings);

            var navigation = new Navigation { Shell = shell };
            RegisterViews(navigation);
            AppConfig.Navigation = navigation;
        }

        /// <summary>
        /// Every AppView that has a page, with its page type and presenter type; one line each.
        /// Views without a line here are not shown (Navigate reports them as not registered).
        /// </summary>
        private static void RegisterViews(NavigationBase navigation)
        {
            navigation.RegisterView(AppView.Login, typeof(LoginPage), typeof(LoginPR));
            navigation.RegisterView(AppView.Settings, typeof(SettingsPage), typeof(SettingsPR));
            navigation.RegisterView(AppView.Tasks, typeof(TasksPage), typeof(TasksPR));
            navigation.RegisterView(AppView.TaskDetail, typeof(TaskDetailsPage), typeof(TaskDetailsPR));
            navigation.RegisterView(AppView.TaskFiles, typeof(TaskFilesPage), typeof(Synotec.Mobile.ViewModels.TaskFilesPR));
            navigation.RegisterView(AppView.Form, typeof(FormPage), typeof(FormPR));
            navigation.RegisterView(AppView.SavedEntries, typeof(SavedEntriesPage), typeof(SavedEntriesPR));
            navigation.RegisterView(AppView.History, typeof(HistoryPage), typeof(HistoryPR));
            navigation.RegisterView(AppView.HistoryEntry, typeof(HistoryEntryPage), typeof(HistoryEntryPR));
            navigation.RegisterView(AppView.FormEntryPrint, typeof(FormEntryPrintPage), typeof(FormEntryPrintPR));
            navigation.RegisterView(AppView.IconBoard, typeof(IconBoardPage), typeof(IconBoardPR));
            navigation.RegisterView(AppView.Listing, typeof(ListingPage), typeof(ListingPR));
            navigation.RegisterView(AppView.Detail, typeof(DetailPage), typeof(DetailPR));
            navigation.RegisterView(AppView.Filter, typeof(FilterPage), typeof(FilterPR));
            navigation.RegisterView(AppView.Mapping, typeof(MappingPage), typeof(MappingPR));
            navigation.RegisterView(AppView.MapDisplay, typeof(MapDisplayPage), typeof(MapDisplayPR));
            navigation.RegisterView(AppView.ImageDisplay, typeof(ImageDisplayPage), typeof(ImageDisplayPR));
            navigation.RegisterView(AppView.WebDisplay, typeof(WebDisplayPage), typeof(WebDisplayPR));
            navigation.RegisterView(AppView.SketchCapture, typeof(SketchPage), typeof(SketchPR));
            navigation.RegisterView(AppView.BarcodeCapture, typeof(BarcodeCapturePage), typeof(BarcodeCapturePR));
            navigation.RegisterView(AppView.MapCapture, typeof(MapCapturePage), typeof(MapCapturePR));
            navigation.RegisterView(AppView.ExtImageCapture, typeof(WPFPhotoCapturePage), typeof(WPFPhotoCapturePR));
            // Shown by the system (NavExternal): a file the user picks, or the system's player.
            foreach (var view in new[] { AppView.ExtAudioSelect, AppView.ExtAudioPlay, AppView.ExtAudioCapture, AppView.ExtVideoSelect, AppView.ExtVideoPlay, AppView.ExtVideoCapture, AppView.ExtImageSelect, AppView.ExtImageMultiSelect, AppView.ExtFileView, AppView.ExtFileSelect })
                navigation.RegisterView(view, null);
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
