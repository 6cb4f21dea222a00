using System.Collections.Generic;

namespace Synotec.Common;

/// <summary>
/// This class is used to supply some constant string values for the HTTP verb property.
/// </summary>
public static class HttpVerb
{
    /// <summary>
    /// GET http verb.
    /// </summary>
    public const string GET = "GET";

    /// <summary>
    /// POST http verb.
    /// </summary>
    public const string POST = "POST";

    /// <summary>
    /// PUT http verb.
    /// </summary>
    public const string PUT = "PUT";

    /// <summary>
    /// DELETE http verb.
    /// </summary>
    public const string DELETE = "DELETE";

    /// <summary>
    /// PATCH http verb.
    /// </summary>
    public const string PATCH = "PATCH";
}

/// <summary>
/// This class is used to encapsulate various REST API call items.
/// </summary>
public class RESTRequest
{
    /// <summary>
    /// The URL to be accessed.
    /// </summary>
    public string Url { get; set; }

    /// <summary>
    /// The HTTP verb to use.  Use the values from <see cref="HttpVerb"/>.
    /// </summary>
    public string Verb { get; set; }

    /// <summary>
    /// The serialization format to use for the data to be sent to the server.
    /// </summary>
    public RESTFormat Format { get; set; } = RESTFormat.Json;

    /// <summary>
    /// A list of key value pairs to become HTTP headers of the request.
    /// </summary>
    public List<KeyValue> Headers { get; set; }

    /// <summary>
    /// A list of key value pairs to become HTTP GET query string parameters or HTTP POST form items.
    /// </summary>
    public List<KeyValue> FormData { get; set; }

    /// <summary>
    /// The data to be uploaded to the server.
    /// </summary>
    public string Body { get; set; }

    /// <summary>
    /// Indicates if the answer text should be used instead of the answer for form the (DateTime) and radio (string) answers types.
    /// </summary>
    public bool? UseAnswerText { get; set; }

    /// <summary>
    /// If true, the default query string variables of TnpId and ModDate should not be added during the API call.
    /// These are not required, but if your ASP.NET web site is using encryption to protect the URL, then you must have your
    /// mobile app run with this set to false.
    /// When set to true, only the query string parameters you provide run in the mobile app on Android and iOS will be encrypted.
    /// </summary>
    public bool? DisableDefaultQueryString { get; set; }

    /// <summary>
    /// Indicates if the query string data should be encrypted before being used to access the website.
    /// </summary>
    public bool? IsProtectData { get; set; }
}
