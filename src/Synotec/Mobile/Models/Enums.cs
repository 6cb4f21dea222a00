/*
 * Connector kinds, transfer states, user roles and validation levels. ValidationLevel runs from
 * Info 0 through Warning 1 to Error 2.
 */
namespace Synotec.Mobile.Models
{
    public enum DataSourceConnectorType
    {
        None,
        HostedGet,
        Csv,
        Json
    }

    public enum TransferStatus
    {
        Pending,
        InProgress,
        Transferred,
        Error
    }

    public enum AppUserRole
    {
        Basic
    }

    public enum ValidationLevel
    {
        Info,
        Warning,
        Error
    }
}
