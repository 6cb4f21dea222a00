using System;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile.Presenters.FormWidgets;

namespace Synotec.Mobile
{
    /// <summary>
    /// The state of the screen being worked on: its name and type (those of the form on show) and
    /// the code last searched or scanned (FormController.SearchCode).
    /// </summary>
    public class MobileEngine
    {
        public static readonly MobileEngine Instance = new MobileEngine();

        public class EngineFormController
        {
            public string SearchCode { get; set; }
        }

        private static Models.FormScreen Screen => (AppConfig.Navigation?.CurrentPresenter as Presenters.FormPR)?.Screen;

        public EngineFormController FormController { get; } = new EngineFormController();
        public string ScreenName => Screen?.Name;
        public ScreenType ScreenType => Screen?.ScreenType ?? ScreenType.Form;
    }

    /// <summary>
    /// Scans a barcode on the barcode screen; the code is kept as the search code and handed to
    /// the callback (a cancelled scan hands nothing back).
    /// </summary>
    public class BarCodeService
    {
        public static readonly BarCodeService Instance = new BarCodeService();

        public void ScanBarCode(Action<string> done)
        {
            Action<string> result = code =>
            {
                MobileEngine.Instance.FormController.SearchCode = code;
                done(code);
            };
            AppConfig.Navigation.Navigate(Abstraction.AppView.BarcodeCapture, new object[] { BarcodeConfig.Default, result });
        }
    }

    /// <summary>
    /// A text shown to the user, in the current translation.
    /// </summary>
    public static class LocalisationString
    {
        public static string Get(string text) => Local.Localisations.UpdateText(null, text);
    }
}
