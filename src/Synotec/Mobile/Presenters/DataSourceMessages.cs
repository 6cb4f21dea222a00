using System;
using System.Collections.Generic;
using Synotec.Common;
using TinyMessenger;

namespace Synotec.Mobile.Presenters
{
    /// <summary>
    /// Published on the message hub (AppConfig.MessengerHub) when a screen's data source starts
    /// loading or updating. Source is the screen (presenter) or data source it concerns.
    /// </summary>
    public class DSUpdateStartMessage : ITinyMessage
    {
        public object Sender { get; set; }
        public object Source { get; set; }
    }

    /// <summary>
    /// Published when that load or update ends: Result holds the rows it gave, Error and
    /// Exception tell how it failed.
    /// </summary>
    public class DSUpdateEndMessage : ITinyMessage
    {
        public object Sender { get; set; }
        public object Source { get; set; }
        public Guid PageId { get; set; }
        public List<RowData> Result { get; set; }
        public bool Error { get; set; }
        public Exception Exception { get; set; }
    }

    /// <summary>
    /// The screens' subscriptions on the message hub (the Xamarin MessagingCenter is another
    /// name for it).
    /// </summary>
    public static class MessagingCenterExtensions
    {
        /// <summary>
        /// Ends a subscription; a null token (never subscribed) does nothing.
        /// </summary>
        public static void Unsubscribe(TinyMessageSubscriptionToken token)
        {
            if (token == null)
                return;
            if (AppConfig.MessengerHub != null)
                AppConfig.MessengerHub.Unsubscribe(token);
            else
                token.Dispose();
        }
    }
}
