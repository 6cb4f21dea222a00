// Stand-in for ServiceStack's ResponseStatus DTO (ServiceStack.Interfaces is not served by any registry here): the
// error details a service answers in a response's ResponseStatus property. Not ServiceStack's own code.
namespace ServiceStack.ServiceInterface.ServiceModel
{
    public class ResponseStatus
    {
        /// <summary>The service's code for the error; null when the call succeeded.</summary>
        public string ErrorCode { get; set; }

        public string Message { get; set; }
    }
}
