using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using ServiceStack.Text;
using ServiceStack.ServiceHost;
using ServiceStack.ServiceInterface.ServiceModel;
using Synotec.Common.ServiceModel.Mobile;

namespace Synotec.Mobile.Workers
{
    /// <summary>
    /// Calls the program's service: paths from the request DTOs' routes, bodies as JSON written by
    /// ServiceStack.Text, the access key in every request. A 4xx/5xx answer throws a WebException
    /// (ProtocolError) whose Response holds the service's ResponseStatus.
    /// </summary>
    public static class ServiceClient
    {
        public enum ReqType
        {
            Get,
            Post,
            Put
        }

        public const string UrlUserContent = "/mobile/v2/usercontent";
        public const string UrlTaskSearch = "/mobile/v2/tasksearch";
        public const string UrlTaskUpdate = "/mobile/v2/taskupdate";
        public const string UrlTransferDSDownload = "/mobile/v2/datasources";
        public const string UrlTransferDSBatchDownload = "/mobile/v2/datasources";
        public const string UrlFormEntry = "/mobile/v2/formentry";
        public const string UrlUpload = "/mobile/v2/upload";
        public const string UrlDownload = "/mobile/v2/download";
        public const string UrlNotifications = "/mobile/v2/notifications";

        /// <summary>
        /// The query that each request's URL carries: the access key of the signed-in user.
        /// </summary>
        public static string GetServiceClientParams()
        {
            return "?AccessKey=" + Uri.EscapeDataString(AppSettings.AuthenticationGUID ?? "");
        }

        /// <summary>
        /// POSTs to the url (the request's fields in its query) and hands the answer to the
        /// callback; on failure the callback gets null and the exception is handed back.
        /// </summary>
        public static void Post<T>(string url, Action<T> callback, out Exception exception)
        {
            exception = null;
            var result = default(T);
            try
            {
                result = Send<T>(ReqType.Post, url, null);
            }
            catch (Exception e)
            {
                exception = e;
            }
            callback?.Invoke(result);
        }

        /// <summary>
        /// Sends the request DTO as the JSON body (POST/PUT) and reads the answer as T. The verb is
        /// the one asked for when the DTO's route takes it, else the first its route gives.
        /// </summary>
        public static T Send<T>(ReqType type, string url, object request)
        {
            var verbs = request?.GetType().GetCustomAttributes(typeof(RouteAttribute), true).Cast<RouteAttribute>().FirstOrDefault()?.Verbs;
            if (verbs != null && !verbs.ToUpperInvariant().Contains(type.ToString().ToUpperInvariant()))
                type = (ReqType)Enum.Parse(typeof(ReqType), verbs.Split(',')[0].Trim(), true);
            var body = request == null ? null : Encoding.UTF8.GetBytes(JsonSerializer.SerializeToString(request, request.GetType()));
            var text = Encoding.UTF8.GetString(Send(type, url, body, "application/json"));
            return JsonSerializer.DeserializeFromString<T>(text);
        }

        /// <summary>
        /// Sends raw bytes (null for none) and answers the raw bytes of the response.
        /// </summary>
        public static byte[] Send(ReqType type, string url, byte[] body, string contentType = "application/octet-stream")
        {
#pragma warning disable SYSLIB0014
            var req = (HttpWebRequest)WebRequest.Create(url);
#pragma warning restore SYSLIB0014
            req.Method = type.ToString().ToUpperInvariant();
            req.Accept = "application/json";
            if (body != null)
            {
                req.ContentType = contentType;
                req.ContentLength = body.Length;
                using (var s = req.GetRequestStream())
                    s.Write(body, 0, body.Length);
            }
            else if (type != ReqType.Get)
                req.ContentLength = 0;
            using (var resp = req.GetResponse())
            using (var s = resp.GetResponseStream())
            using (var ms = new MemoryStream())
            {
                s.CopyTo(ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Reads the service's error answer from a failed call's response.
        /// </summary>
        public static object GetResponse(this WebResponse response, string url)
        {
            if (response == null)
                return null;
            using (var s = response.GetResponseStream())
            using (var reader = new StreamReader(s))
            {
                var status = JsonObject.Parse(reader.ReadToEnd()).Get<ResponseStatus>("ResponseStatus");
                if (status == null)
                    return null;
                ServiceErrorResponseCode code;
                Enum.TryParse(status.ErrorCode, out code);
                return new ErrorResponse { ErrorCode = code, ErrorMessage = status.Message };
            }
        }
    }

    /// <summary>
    /// The error codes of the service's ResponseStatus that the transfers act on.
    /// </summary>
    public enum ServiceErrorResponseCode
    {
        None,
        AuthenticationFailed
    }

    public class ErrorResponse
    {
        public ServiceErrorResponseCode ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// A file upload the service refused; it is not retried.
    /// </summary>
    public class TransferFileUploadRequestException : InvalidOperationException
    {
        public TransferFileUploadRequestException(ServiceErrorResponseCode errorCode, string message)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        public ServiceErrorResponseCode ErrorCode { get; }
    }
}
