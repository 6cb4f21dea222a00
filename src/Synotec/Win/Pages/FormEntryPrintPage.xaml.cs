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
        public new Mobile.Presenters.FormEntryPrintPR Presenter {
            get {
                return base.Presenter as Mobile.Presenters.FormEntryPrintPR;
            }
        }

        /// <summary>
        /// Shows the filled template until the print starts (the printer then loads it itself).
        /// </summary>
        public override void PageWillAppear() {
            if (Presenter == null || Presenter.PrintStarted || !System.IO.File.Exists(Presenter.GeneratedTemplatePath))
                return;
            this.HtmlPrinter.Navigate($"file:///{Presenter.GeneratedTemplatePath}");
        }
    }
}
