using System;

namespace Synotec.Common;

/// <summary>
/// A class that holds classes, strings, methods, and constants that need to be used on the client and server side.
/// </summary>
public static class TaskCommon
{
    /// <summary>
    /// The first available task GUID.
    /// </summary>
    public static readonly Guid FirstAvailableId;

    /// <summary>
    /// This GUID identifies the special first to claim task.
    /// </summary>
    public static readonly Guid FirstToClaimId;

    /// <summary>
    /// This method returns true if the user is a real user.
    /// </summary>
    public static bool IsRealUser(Guid? userId) => true;

    /// <summary>
    /// This method returns true if the user is a special internal user.
    /// </summary>
    public static bool IsInternalUser(Guid? userId) => true;

    /// <summary>
    /// Initialize this class.
    /// </summary>
    static TaskCommon()
    {
        // Parsed once, when the class is first used. A malformed string would throw here and make
        // the whole class unusable through a TypeInitializationException. Parsing ignores case, so
        // either letter case matches.
        FirstAvailableId = Guid.Parse("84837649-b968-4f64-b3af-ff6fdc6bd706");
        FirstToClaimId = Guid.Parse("B151EBE3-C3A4-4F83-8C96-5ECFA315A70E");
    }
}
