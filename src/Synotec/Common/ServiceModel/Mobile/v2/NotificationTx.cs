/*
 * Defines a GET notifications request keyed by access key, user and last-checked time, and a reply
 * listing push messages.
 */
using System;
using System.Collections.Generic;
using ServiceStack.ServiceHost;

namespace Synotec.Common.ServiceModel.Mobile.v2
{
    /// <summary>
    /// ServiceStack binds the request properties from the query string by name.
    /// </summary>
    [Route("/mobile/v2/notifications", "GET")]
    public class NotificationTx
    {
        public string AccessKey { get; set; }
        public int UserId { get; set; }
        public DateTime LastChecked { get; set; }
    }

    public class NotificationTxResponse
    {
        public List<PushMessageDto> Notifications { get; set; }
        public DateTime LastChecked { get; set; }
    }
}
