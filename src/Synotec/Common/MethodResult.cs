using System.Runtime.Serialization;

namespace Synotec.Common;

/// <summary>
/// A class that is used to return information back from a private data container class.
/// </summary>
[DataContract]
public class MethodResult
{
    /// <summary>
    /// MethodResult constructor.
    /// </summary>
    public MethodResult()
    {
        // The Failed initializer of true runs before this body and is overwritten, so a result
        // made with no arguments reports success.
        Message = "Successful method";
        Failed = false;
    }

    /// <summary>
    /// MethodResult constructor.
    /// </summary>
    /// <param name="message">Informational message.</param>
    public MethodResult(string message)
    {
        // A message alone still marks success; use the two-argument constructor to report a
        // failure.
        Message = message;
        Failed = false;
    }

    /// <summary>
    /// MethodResult constructor.
    /// </summary>
    /// <param name="message">Informational message.</param>
    /// <param name="failed">Did the method fail.</param>
    public MethodResult(string message, bool failed)
    {
        Message = message;
        Failed = failed;
    }

    /// <summary>
    /// MethodResult constructor.
    /// </summary>
    /// <param name="success">Did the method succeed.</param>
    /// <param name="message">Informational message.</param>
    public MethodResult(bool success, string message) : this(message, !success)
    {
    }

    /// <summary>
    /// Informational message.
    /// </summary>
    [DataMember]
    public string Message { get; set; }

    /// <summary>
    /// True if the call was not successful.
    /// A false means that the call was successful.
    /// </summary>
    [DataMember]
    public bool Failed { get; set; } = true;

    /// <summary>
    /// Did the method succeed.
    /// True means that the method completed successfully.
    /// </summary>
    [IgnoreDataMember]
    public bool Success => !Failed;
}

/// <summary>
/// A class that is used to return information back from a private data container class.
/// </summary>
/// <typeparam name="T">The data type of the result property.</typeparam>
[DataContract]
public class MethodResult<T> : MethodResult
{
    /// <summary>
    /// MethodResult constructor.
    /// </summary>
    /// <param name="result">The result of the method.</param>
    /// <param name="message">Informational message.</param>
    /// <param name="failed">Did the method fail.</param>
    public MethodResult(T result, string message, bool failed)
    {
        // The base parameterless constructor runs first and sets its success message; both values
        // are replaced here, so a null message stays null.
        Result = result;
        Message = message;
        Failed = failed;
    }

    /// <summary>
    /// The result of the method call.
    /// </summary>
    [DataMember]
    public T Result { get; set; }
}
