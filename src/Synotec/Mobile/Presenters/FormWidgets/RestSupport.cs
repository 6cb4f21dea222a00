using System;
using System.Net;
using Synotec.Common.ServiceModel.Domains;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters.FormWidgets
{
    /// <summary>
    /// Makes the HTTP request of a REST widget: its address, method and headers.
    /// </summary>
    public static class PaladinClient
    {
        public static HttpWebRequest CreateRequest(ScreenDesignRESTRequest request)
        {
#pragma warning disable SYSLIB0014
            var httpRequest = (HttpWebRequest)WebRequest.Create(request.PathAndQuery);
#pragma warning restore SYSLIB0014
            httpRequest.Method = request.Method ?? "GET";
            if (request.Headers != null)
            {
                foreach (var header in request.Headers)
                    httpRequest.Headers[header.Key] = header.Val;
            }
            return httpRequest;
        }
    }

    /// <summary>
    /// Runs a domain event before a REST request is built: the form's calculations are brought up
    /// to date, so the request sends current values.
    /// </summary>
    public class CallBack
    {
        public void EvalDomainEvent(Domain_Event domainEvent, FormStateManager formState, string prefix)
        {
            formState.CurrentFormRuntime?.FormDef.Recompute();
        }
    }

    /// <summary>
    /// A server's reply handed to the screen: the callback takes the reply's text ("0" when all
    /// went well), on the UI thread when asked.
    /// </summary>
    public static class BaseScreenPresenter
    {
        public static void ProcessNotification(Action<string> callback, bool onUiThread, string message)
        {
            if (onUiThread)
                VForm.InvokeAfterDelay(0, () => callback(message));
            else
                callback(message);
        }
    }

    public static class ScreenDesignEventExtensions
    {
        /// <summary>
        /// The code of the domain event a trigger names (its name).
        /// </summary>
        extension(ScreenDesignEvent screenEvent)
        {
            public string Code => screenEvent.ToString();
        }
    }
}
