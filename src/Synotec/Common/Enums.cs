/*
 * Shared option sets: login and REST authentication, device platforms, add-ons, form element and
 * entry settings, built-in field names, geography and maps, item data types, row display and
 * sorting, tasks, push messages and user types. No member sets an explicit value, so each member's
 * integer is its position counted from 0 in declaration order. Inserting or reordering members
 * therefore changes the number every later name maps to.
 */
namespace Synotec.Common
{
    /// <summary>
    /// None is member 0, so a field of this type that is never set reads as None. Azure (3) and
    /// AzureAd (5) are separate members.
    /// </summary>
    public enum AuthType
    {
        None,
        Okta,
        REST,
        Azure,
        Ping,
        AzureAd
    }

    public enum DeviceOS
    {
        Android,
        IOS,
        Windows
    }

    /// <summary>
    /// Annotations is the only member and has value 0, so default(FeatureAddOn) is Annotations.
    /// </summary>
    public enum FeatureAddOn
    {
        Annotations
    }

    /// <summary>
    /// Matches FormDesignDataSourceBindType in Synotec.Common.ServiceModel.Screens member for
    /// member (None 0, Upsert 1, Delete 2), so an int cast maps between the two types.
    /// </summary>
    public enum FormElementBindType
    {
        None,
        Upsert,
        Delete
    }

    /// <summary>
    /// Twenty-five members, from Text at 0 to Long at 24. Integer (1) and Long (24) are distinct
    /// members.
    /// </summary>
    public enum FormElementType
    {
        Text,
        Integer,
        Decimal,
        Date,
        Time,
        DateTime,
        SelectOne,
        SelectMulti,
        Boolean,
        GeoPoint,
        Barcode,
        Image,
        Video,
        Audio,
        RepeatGroup,
        Group,
        Hidden,
        Step,
        Action,
        Nfc,
        Internal,
        File,
        Rest,
        FormTask,
        Long
    }

    /// <summary>
    /// Members of this enum and of the other BuiltIn enums here are upper case, so ToString yields
    /// the text as written, for example "ENTRYID".
    /// </summary>
    public enum FormEntryBuiltIn
    {
        COMPLETELAT,
        COMPLETELON,
        COMPLETEMAP,
        ENTRYID,
        ENTRYGUID,
        ENTRYGUIDFULL,
        STARTTIME,
        STARTTIMEUTC,
        COMPLETETIME,
        COMPLETETIMEUTC,
        RECEIVEDTIME,
        RECEIVEDTIMEUTC,
        ITEMNO
    }

    public enum FormEntryFormat
    {
        Raw,
        Rich,
        Flat
    }

    public enum FormScreenBuiltIn
    {
        FORMGUID,
        FORMGUIDFULL,
        FORMVERSION,
        FORMTITLE,
        FORMEXTERNALID
    }

    /// <summary>
    /// The eight compass points are listed clockwise, from North at 0 to NorthWest at 7.
    /// </summary>
    public enum GeoDirection
    {
        North,
        NorthEast,
        East,
        SouthEast,
        South,
        SouthWest,
        West,
        NorthWest
    }

    public enum GeoDistanceUnit
    {
        Kms,
        Miles
    }

    public enum GeoMapType
    {
        Standard,
        Satellite,
        Hybrid
    }

    public enum ItemDataType
    {
        String,
        Number,
        DateTime,
        Image,
        Icon,
        LongText,
        GeoCoordinate,
        EmailAddress,
        URL,
        Duration,
        Default,
        Geo,
        Hierarchy
    }

    public enum LoginAuthMethod
    {
        Direct,
        Oidc
    }

    public enum MapRouteType
    {
        CarShortest,
        CarFastest,
        CarEfficient,
        Pedestrian,
        Bicycle
    }

    public enum ProviderBuiltIn
    {
        ORGID,
        ORGNAME,
        ORGLETTERHEAD,
        INTEGRATIONKEY
    }

    public enum PushMessageType
    {
        Notice,
        Task
    }

    public enum RESTAuthType
    {
        None,
        Basic
    }

    public enum RESTFormat
    {
        Json,
        Xml,
        UrlEncoded,
        RawJson,
        RawXml
    }

    public enum RowDisplayPosition
    {
        None,
        Title,
        TitleRight,
        SubLeft,
        SubRight,
        Thumb,
        Interaction
    }

    /// <summary>
    /// None is last (2), so default(RowSortType) is Asc, not None.
    /// </summary>
    public enum RowSortType
    {
        Asc,
        Desc,
        None
    }

    public enum TaskActivityType
    {
        FillOutForm,
        ReadDoc,
        Instruction
    }

    public enum TaskBuiltIn
    {
        TASKADDITIONALINFO,
        TASKCOMPLETEAT,
        TASKCOMPLETEATLAT,
        TASKCOMPLETEATLON,
        TASKEXTERNALID,
        TASKGUID,
        TASKGUIDFULL,
        TASKNAME,
        TASKPERFORMWITHIN,
        TASKCOMPLETEBY,
        TASKCOMPLETEBYUTC,
        TASKSTARTTIME,
        TASKSTARTTIMEUTC,
        TASKSTATUS
    }

    public enum TaskRecurringEndsType
    {
        Never,
        After,
        On
    }

    /// <summary>
    /// Unknown is last at 4, so an unset status reads as NotStarted rather than Unknown.
    /// </summary>
    public enum TaskRecurringScheduleStatus
    {
        NotStarted,
        InProgress,
        Finished,
        EmptySchedule,
        Unknown
    }

    public enum TaskRecurringType
    {
        Daily,
        Weekly,
        Monthly
    }

    /// <summary>
    /// Draft is 0 and Completed is 5, so an unset status reads as Draft.
    /// </summary>
    public enum TaskStatus
    {
        Draft,
        Sent,
        Accepted,
        Rejected,
        InProgress,
        Completed
    }

    public enum TaskType
    {
        CurrentTasks,
        RecurringTasks
    }

    public enum UserBuiltIn
    {
        USEREMAIL,
        USEREXTERNALID,
        USERFIRSTNAME,
        USERLASTNAME,
        DEVICEID,
        USERID
    }

    /// <summary>
    /// Full is member 0 and is the default value; Lite is 3.
    /// </summary>
    public enum UserType
    {
        Full,
        Premium,
        Standard,
        Lite
    }
}
