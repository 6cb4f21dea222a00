using System;
using System.Collections.Generic;
using Synotec.Mobile.Presenters.FormWidgets;

namespace Synotec.Mobile.UI
{
    /// <summary>
    /// Hands the result of a popup list back to its caller.
    /// </summary>
    public delegate void SelectionListReturnDelegate(VPopupList.SelectionListPopupParams result);

    /// <summary>
    /// A popup list over a form widget: the file popup asks whether the file comes from the
    /// camera or from a folder, and the widget then captures or picks it.
    /// </summary>
    public class VPopupList
    {
        /// <summary>What a popup list hands back.</summary>
        public class SelectionListPopupParams
        {
        }

        /// <summary>A file picked or captured (fileimportdata: an AbstractSourceData).</summary>
        public class PopupFileParams : SelectionListPopupParams
        {
            public object fileimportdata { get; set; }
        }

        /// <summary>
        /// Asks for the file's source; the widget's presenter then gets the file from it and
        /// hands it to callback.
        /// </summary>
        public static void ShowFilePopup(FormVWidget widget, SelectionListReturnDelegate callback)
        {
            var source = widget?.Presenter as IFileSourcePR;
            if (source == null)
                return;
            AppConfig.Navigation.ShowDialog(widget.TitleText?.Text, new List<KeyValuePair<string, Action>>
            {
                new KeyValuePair<string, Action>(Synotec.Mobile.Local.Localisations.UpdateText(widget, "#Camera_Text"), () => source.HandleDataSourceResult(true, callback)),
                new KeyValuePair<string, Action>(Synotec.Mobile.Local.Localisations.UpdateText(widget, "Choose_Text"), () => source.HandleDataSourceResult(false, callback)),
            }, 0, true);
        }
    }
}
