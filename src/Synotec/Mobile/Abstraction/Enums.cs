/*
 * Names the app themes and views. Classic and Login are member 0, so they are the defaults of
 * their types.
 */
namespace Synotec.Mobile.Abstraction
{
    public enum AppTheme
    {
        Classic,
        Flat
    }

    public enum AppView
    {
        Login,
        IconBoard,
        Settings,
        Listing,
        Detail,
        Mapping,
        Tasks,
        TaskDetail,
        Form,
        SavedEntries,
        History,
        HistoryEntry,
        MapDisplay,
        MapCapture,
        SketchCapture,
        BarcodeCapture,
        Filter,
        TaskFiles,
        ImageDisplay,
        FormEntryPrint,
        WebDisplay,
        /// <summary>
        /// The Ext views, from ExtAudioSelect to ExtFileSelect, fill values 21 to 32 at the end of
        /// the enum.
        /// </summary>
        ExtAudioSelect,
        ExtAudioPlay,
        ExtAudioCapture,
        ExtVideoSelect,
        ExtVideoPlay,
        ExtVideoCapture,
        ExtImageSelect,
        ExtImageMultiSelect,
        ExtImageCapture,
        ExtNFCCapture,
        ExtFileView,
        ExtFileSelect
    }
}
