/*
 * Presents a form widget that sends a REST request taken from the form design. InitialiseView
 * finds the design control whose name matches this element's data name, copies its form data into
 * the view's values and adds a Send button that calls TryExecuteRequest. When a request goes
 * ahead, ProcessWidgetAnswer rebuilds the query string from the view's values, creates the
 * HttpWebRequest and writes a body for the JSON and form-urlencoded formats. ReadRequest then
 * awaits the response in a task continuation, and DisplayResponse reads the text and hands it to
 * the screen's notification handling. Every failure, whether getting the request stream, an HTTP
 * error or an error reply, ends in OnRestResponseError, which logs, hides the busy modal and shows
 * an alert.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Timers;
using Synotec.Common;
using Synotec.Common.ServiceModel.Domains;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Mobile.UI;
using Synotec.Mobile.Utility;
using NLog;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Data;
using ServiceStack;
using ServiceStack.Text;
using MimeTypes = ServiceStack.MimeTypes;

namespace Synotec.Mobile.Presenters.FormWidgets
{
    public class RestWidgetPR : FormWidgetPresenter<RestVWidget>
    {
        public RestWidgetPR()
        {
        }

        /// <summary>
        /// Set only by InitialiseView. It is null when no design control matches;
        /// ProcessWidgetAnswer and the logging handlers read it.
        /// </summary>
        protected ScreenDesignRESTRequest RestRequest { get; set; }

        /// <summary>
        /// Read only by TryExecuteRequest, together with RequestCondition, to decide whether a
        /// resolved condition gates the send.
        /// </summary>
        public ScreenDesignEvent Event { get; }

        public string RequestCondition { get; }

        /// <summary>
        /// Called from ReadRequest's success path just before the response is displayed. It logs
        /// the path and the HTTP method.
        /// </summary>
        void OnRestRequesting(HttpWebRequest request)
        {
            Logger.Info("OnRestRequesting -  {0} {1}", RestRequest.PathAndQuery, request.Method);
            ShowBusyModal();
        }

        /// <summary>
        /// Logs the status both as a number and by name (200 and OK, for example), then closes the
        /// busy modal.
        /// </summary>
        void OnRestResponded(HttpWebResponse response)
        {
            Logger.Info("OnRestResponded - {0} {1} {2}", RestRequest.PathAndQuery, (int) response.StatusCode,
                response.StatusCode);
            HideBusyModal();
        }

        /// <summary>
        /// A null response means the failure came before any reply, such as a failed request
        /// stream, so only the path and message are logged. Otherwise the method and status are
        /// logged as well. Either way the busy modal is hidden and the user sees "Server error"
        /// with the exception's message.
        /// </summary>
        void OnRestResponseError(Exception ex, HttpWebResponse httpWebResponse)
        {
            if (httpWebResponse != null)
            {
                Logger.Error("OnRestResponseError - {0} {1} {2} {3} {4}",
                    RestRequest.PathAndQuery, httpWebResponse.Method, (int) httpWebResponse.StatusCode,
                    httpWebResponse.StatusCode, ex.Message);
            }
            else
            {
                Logger.Error("OnRestResponseError - {0} {1}", RestRequest.PathAndQuery, ex.Message);
            }

            HideBusyModal();
            ShowAlert("Server error", ex.Message);
        }

        /// <summary>
        /// With no Event and RequestCondition, the request runs unconditionally. With both set, it
        /// runs only when the condition resolves to "true". Without a request the first case just
        /// logs.
        /// </summary>
        public void TryExecuteRequest()
        {
            // Case example: a request with Event set and RequestCondition null takes this branch
            // and runs without any condition. Only when both Event and RequestCondition are set is
            // the condition checked.
            if (RestRequest != null && (Event == null || RequestCondition == null))
            {
                ProcessWidgetAnswer();
            }
            else if (Event != null && RequestCondition != null)
            {
                // The comparison is ordinal and case-sensitive, so a condition that resolves to
                // "True" or "1" does not send.
                var result = this.FormStateManager.DataItemResolver.ResolveDataItemValue(this.RequestCondition);
                if (!result.Equals("true"))
                {
                    return;
                }

                // The domain event is looked up by code and evaluated before the request is built,
                // in that order.
                var domainEvent =
                    this.FormStateManager.DataManager.DomainManager.FindDomainEventWithCode(Event.Code);
                CalculateEvent(domainEvent);
                ProcessWidgetAnswer();
            }

            else
            {
                Logger.Info("Rest request could not be triggered");
            }
        }

        /// <summary>
        /// Creates a fresh CallBack for each evaluation and passes it the form state manager and
        /// the event's own prefix.
        /// </summary>
        void CalculateEvent(Domain_Event de)
        {
            var callbackDomainEvent = new CallBack();
            callbackDomainEvent.EvalDomainEvent(de, this.FormStateManager, de.Prefix);
        }

        /// <summary>
        /// The widget holds no answer. Refresh does nothing, GetAnswer returns null and ClearAnswer
        /// does nothing.
        /// </summary>
        public override void RefreshWidget(FormElementStateChange changeFlag)
        {
        }

        public override IAnswerData GetAnswer()
        {
            return null;
        }

        public override void ClearAnswer()
        {
        }

        protected override void InitialiseView()
        {
            // The request comes from the form design's control for this question; its form data
            // are the values it sends, and the button sends it.
            base.InitialiseView();
            // Searches the whole flattened control tree and takes the first control whose Name
            // equals Element.DataName. A null at any step (parent, screen, config, design) or no
            // match leaves RestRequest null.
            RestRequest = Parent?.Screen?.Config?.Design?.GetControlsFlattened().FirstOrDefault(c => c.Name == Element.DataName)?.RestRequest;
            // With no request, the view keeps the values it already had.
            View.Values = RestRequest?.FormData ?? View.Values;
            // The button is hidden when there is no request or the widget is read-only.
            View.SendBtn = new VButton { Text = "Send", Tapped = v => TryExecuteRequest(), Visible = RestRequest != null && !IsReadOnly };
            View.Children.Add(View.SendBtn);
        }

        /// <summary>
        /// The "new" modifier hides the inherited Logger, so entries from this class carry this
        /// class's name.
        /// </summary>
        private static readonly new Logger Logger = LogManager.GetCurrentClassLogger();

        void ShowAlert(string title, string message) => DisplayAlert(title, message);

        private void ProcessWidgetAnswer()
        {
            if (RestRequest == null)
            {
                DisplayAlert("REST REQUEST", "REST REQUEST could not be executed");
                return;
            }

            // The query string is rebuilt on every send. Each entry's key and value are resolved
            // through ProcessQueryString, and the dictionary maps the resolved key to the resolved
            // value. If two entries resolve to the same key, ToDictionary throws ArgumentException
            // before any request is created.
            RestRequest.QueryString = this.View.Values.Select(ProcessQueryString).ToDictionary(
                keyValue => keyValue.Key, GetQueryStringValue);

            // The HttpWebRequest is built from the design request after its QueryString has been
            // replaced above.
            var httpRequest = PaladinClient.CreateRequest(RestRequest);

            // Only the JSON and form-urlencoded formats can send a body. XML and every other
            // format go straight to ReadRequest.
            switch (RestRequest.RawContentFormat)
            {
                case RestRawContentFormatTypes.Json:
                {
                    httpRequest.Method = RestRequest.Method;
                    httpRequest.ContentType = MimeTypes.Json;
                    httpRequest.Accept = MimeTypes.Json;
                    var requestBody = RestRequest.RequestBody;
                    if (requestBody != null)
                    {
                        // A string body is sent exactly as written. Any other object is serialised
                        // by ServiceStack's ToJson, so an object with a property A = 1 becomes
                        // {"A":1}.
                        if (RestRequest.RequestBody is string)
                        {
                            Logger.Info("ProcessWidgetAnswer - Request Body: {0}", requestBody);
                            Encoding encoding = Encoding.UTF8;
                            var bytes = encoding.GetBytes(requestBody.ToString());
                            // ContentLength is a byte count, not a character count: "é" is one
                            // character but two UTF-8 bytes. It is set before the request stream
                            // is requested.
                            httpRequest.ContentLength = bytes.Length;
                            // The body is written inside the continuation. The using block closes
                            // the stream before ReadRequest asks for the response, so the whole
                            // body is sent first. A failure to get the stream is reported with no
                            // response.
                            httpRequest.GetRequestStreamAsync().ContinueWith(t =>
                            {
                                if (t.IsFaulted)
                                {
                                    OnRestResponseError(t.Exception.GetBaseException(), null);
                                    return;
                                }

                                using (Stream stream = t.Result)
                                {
                                    stream.Write(bytes, 0, bytes.Length);
                                }

                                ReadRequest(httpRequest);
                            });
                        }
                        else
                        {
                            var content = requestBody.ToJson();
                            Logger.Info("ProcessWidgetAnswer - Request Body: {0}", content);
                            Encoding encoding = Encoding.UTF8;
                            var bytes = encoding.GetBytes(content);
                            httpRequest.ContentLength = bytes.Length;
                            httpRequest.GetRequestStreamAsync().ContinueWith(t =>
                            {
                                if (t.IsFaulted)
                                {
                                    OnRestResponseError(t.Exception.GetBaseException(), null);
                                    return;
                                }

                                using (Stream stream = t.Result)
                                {
                                    stream.Write(bytes, 0, bytes.Length);
                                }

                                ReadRequest(httpRequest);
                            });
                        }
                    }
                    else
                    {
                        // A null body sends the request with no content.
                        ReadRequest(httpRequest);
                    }

                    break;
                }

                case RestRawContentFormatTypes.FormUrlEncoded:
                    httpRequest.Method = RestRequest.Method;
                    httpRequest.ContentType = MimeTypes.FormUrlEncoded;
                    // The body is sent as its ToString() text in UTF-8. Unlike JSON, no Accept
                    // header is set.
                    var requestQueryBody = RestRequest.RequestQueryBody;
                    if (requestQueryBody != null)
                    {
                        Logger.Info("ProcessWidgetAnswer - Request Body: {0}", requestQueryBody);
                        Encoding encoding = Encoding.UTF8;
                        var bytes = encoding.GetBytes(requestQueryBody.ToString());
                        httpRequest.ContentLength = bytes.Length;
                        httpRequest.GetRequestStreamAsync().ContinueWith(t =>
                        {
                            if (t.IsFaulted)
                            {
                                OnRestResponseError(t.Exception.GetBaseException(), null);
                                return;
                            }

                            using (Stream stream = t.Result)
                            {
                                stream.Write(bytes, 0, bytes.Length);
                            }

                            ReadRequest(httpRequest);
                        });
                    }
                    else
                    {
                        ReadRequest(httpRequest);
                    }

                    break;

                case RestRawContentFormatTypes.Xml:
                    // XML sets both the content type and Accept, but sends no body.
                    httpRequest.Method = RestRequest.Method;
                    httpRequest.ContentType = MimeTypes.Xml;
                    httpRequest.Accept = MimeTypes.Xml;
                    ReadRequest(httpRequest);
                    break;

                default:
                {
                    // Any other format sets only the method and sends no body.
                    httpRequest.Method = RestRequest.Method;

                    ReadRequest(httpRequest);
                    break;
                }
            }
        }

        void ReadRequest(System.Net.HttpWebRequest httpRequest)
        {
            // A failed task holds an AggregateException, and GetBaseException unwraps it.
            // HttpWebRequest reports 4xx and 5xx statuses as a WebException that carries the
            // HttpWebResponse, so the status is logged whenever one exists.
            httpRequest.GetResponseAsync().ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    var ex = t.Exception.GetBaseException();
                    OnRestResponseError(ex, (ex as WebException)?.Response as HttpWebResponse);
                    return;
                }

                // On success the order is fixed: log and show busy, display the response, then log
                // and hide busy.
                var httpResponse = (HttpWebResponse) t.Result;
                OnRestRequesting(httpRequest);
                DisplayResponse(httpResponse);
                OnRestResponded(httpResponse);
            });
        }

        void DisplayResponse(HttpWebResponse httpWebResponse)
        {
            // The body is decoded with the charset the server declares, or UTF-8 when none is declared.
            var encoding = string.IsNullOrEmpty(httpWebResponse.CharacterSet)
                ? Encoding.UTF8
                : Encoding.GetEncoding(httpWebResponse.CharacterSet);
            var responseStream = httpWebResponse.GetResponseStream();
            using (var reader = new StreamReader(responseStream, encoding))
            {
                // The whole body is read as one string. Disposing the reader also closes the
                // response stream.
                string response = reader.ReadToEnd();
                // The callback treats "0" as success and does nothing. Any other value passes the
                // full response text, including any "Error Message:" prefix, to
                // OnRestResponseError as an ApplicationException.
                BaseScreenPresenter.ProcessNotification(
                    value =>
                    {
                        if (value.Equals("0"))
                        {
                        }
                        else
                        {
                            OnRestResponseError(new ApplicationException(response), httpWebResponse);
                        }
                    },
                    true,
                    response != null && response.StartsWith("Error Message:")
                        ? response.Substring(response.IndexOf(':') + 1)
                        : response
                );
            }
        }

        /// <summary>
        /// A copy of the entry with the resolved domain and data names, used in the query string;
        /// the form design's entry stays as it is for the next send.
        /// </summary>
        private KeyValue ProcessQueryString(KeyValue keyValue)
        {
            // The entry's Index is carried over unchanged.
            return new KeyValue(this.FormStateManager.DataManager.ResolveDomainName(keyValue.Key),
                this.FormStateManager.DataManager.ResolveDataName(keyValue.Value), keyValue.Index);
        }

        private string GetQueryStringValue(KeyValue keyValue)
        {
            // Value selector for the query-string dictionary: the data name already resolved by
            // ProcessQueryString.
            return keyValue.Value;
        }
    }
}
