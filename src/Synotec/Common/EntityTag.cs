using System;
using System.Runtime.Serialization;

namespace Synotec.Common;

/// <summary>
/// This class contains serializable information about an entity (table/collection).
/// </summary>
[DataContract]
public class EntityTag
{
    /// <summary>
    /// Entity key ID.
    /// </summary>
    [DataMember]
    public Guid? Id { get; set; }

    /// <summary>
    /// Entity name. Maps to the entity table or collection name.
    /// </summary>
    [DataMember]
    public string Name { get; set; }

    /// <summary>
    /// The database path.
    /// </summary>
    [DataMember]
    public string Path { get; set; }

    /// <summary>
    /// The system tag of the form.  A form will generate a new etag when the user data is changed.
    /// </summary>
    [DataMember]
    public string ETag { get; set; }

    /// <summary>
    /// The parent key of the form.
    /// </summary>
    [DataMember]
    public Guid? KeyId { get; set; }

    /// <summary>
    /// The status of the form.
    /// </summary>
    [DataMember]
    public string Status { get; set; }
}
