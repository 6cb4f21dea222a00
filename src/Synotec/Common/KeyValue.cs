using System;
using System.Runtime.Serialization;

namespace Synotec.Common;

/// <summary>
/// Data item that will be added to the HTTP request as GET query string or POST form item.
/// This item has a name and value.
/// Maps to the Key and Value items of the .NET KeyValuePair class.
/// </summary>
[DataContract(Name = "KeyValue", Namespace = "")]
public class KeyValue
{
    /// <summary>
    /// Default class constructor.
    /// </summary>
    public KeyValue()
    {
    }

    /// <summary>
    /// Create a new instance of the KeyValue class.
    /// </summary>
    /// <param name="key">Query string or form variable/field name.</param>
    /// <param name="value">The value for the <see cref="Key"/>.</param>
    public KeyValue(string key, string value)
    {
        // Val holds the value. Index stays null, and with EmitDefaultValue = false it is left out
        // when serialized, as is a null key or value.
        Key = key;
        Val = value;
    }

    /// <summary>
    /// Create a new instance of the KeyValue class.
    /// </summary>
    /// <param name="key">Query string or form variable/field name.</param>
    /// <param name="value">The value for the <see cref="Key"/>.</param>
    /// <param name="index">The index order of the variable.</param>
    public KeyValue(string key, string value, int? index)
    {
        // A null index here behaves the same as the two-argument constructor and is omitted from
        // serialized output.
        Key = key;
        Val = value;
        Index = index;
    }

    /// <summary>
    /// Query string or form variable/field name.
    /// </summary>
    [DataMember(EmitDefaultValue = false)]
    public string Key { get; set; }

    /// <summary>
    /// The value for the <see cref="Key"/>.
    /// </summary>
    [DataMember(EmitDefaultValue = false)]
    public string Val { get; set; }

    /// <summary>
    /// The value under its other name (Val).
    /// </summary>
    public string Value { get => Val; set => Val = value; }

    /// <summary>
    /// The index order of the variable.
    /// </summary>
    [DataMember(EmitDefaultValue = false)]
    public int? Index { get; set; }
}
