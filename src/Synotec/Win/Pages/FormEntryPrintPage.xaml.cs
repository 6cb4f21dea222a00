using Synotec.Mobile.SQL.Entity;
using Synotec.Mobile.Services;
using Synotec.Win.UI.Controls;


using System.Windows.Controls;


namespace Synotec.Win.Pages {
    /// <summary>
    /// Interaction logic for FormEntryPrintPage.xaml
    /// </summary>
    public partial class FormEntryPrintPage : ShelledPageBase {
        public FormEntryPrintPage() {
            this.InitializeComponent();
        }

        /// <summary>
        /// Null when the navigation parameter is not a FormEntryPrintPR.
        /// </summary>
        public Mobile.Presenters.FormEntryPrintPR Presenter {
            get {
                return this.PageNavigator.NavigationParameter as Mobile.Presenters.FormEntryPrintPR;
            }
        }

        public override void PageWillAppear() {
            this.HtmlPrinter.Navigate($"file:///{PageUtilsService.GetPageFilePath("FormEntryPrint.html")}");
        }
    }
}
