/*
 * Kinds of device event and kinds of transfer in the mobile service model. Neither enum sets
 * values, so each member's integer is its position from 0; DSConnectors is 15.
 */
namespace Synotec.Common.ServiceModel.Mobile
{
    public enum DeviceEventType
    {
        UserCreate,
        UserDetailsChange,
        LoggedIn,
        ReadDoc,
        AppCrash,
        TransferFailed,
        ErrorLog,
        DebugLog,
        FormEntry
    }

    public enum TransferType
    {
        ProviderFile,
        DocFile,
        ScreenFile,
        PublicFile,
        DataSources,
        HostedDS,
        FormEntry,
        FormEntryFileUp,
        FormEntryFileDown,
        DeviceEvents,
        UserContentSearch,
        UserTaskSearch,
        TaskUpdate,
        AppStateUp,
        TaskFile,
        DSConnectors
    }
}
