// Stand-in for TinyMessenger (not served by any registry here): the message hub the program publishes to and
// subscribes on, its message interface and the subscription token. Not TinyMessenger's own code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace TinyMessenger
{
    /// <summary>A message sent through the hub.</summary>
    public interface ITinyMessage
    {
        /// <summary>The object that sent the message (may be null).</summary>
        object Sender { get; }
    }

    /// <summary>Names one subscription; disposing it removes the subscription from its hub.</summary>
    public sealed class TinyMessageSubscriptionToken : IDisposable
    {
        private readonly WeakReference _hub;

        internal TinyMessageSubscriptionToken(ITinyMessengerHub hub)
        {
            _hub = new WeakReference(hub);
        }

        public void Dispose()
        {
            var hub = _hub.Target as ITinyMessengerHub;
            if (hub != null)
                hub.Unsubscribe(this);
        }
    }

    public interface ITinyMessengerHub
    {
        TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : class, ITinyMessage;
        void Unsubscribe(TinyMessageSubscriptionToken subscriptionToken);
        void Publish<TMessage>(TMessage message) where TMessage : class, ITinyMessage;
    }

    /// <summary>
    /// Delivers each published message to every subscription whose message type the message is (its own type or a
    /// base type/interface of it), in the order of subscribing.
    /// </summary>
    public sealed class TinyMessengerHub : ITinyMessengerHub
    {
        private sealed class Subscription
        {
            public TinyMessageSubscriptionToken Token;
            public Func<ITinyMessage, bool> Accepts;
            public Action<ITinyMessage> Deliver;
        }

        private readonly object _lock = new object();
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : class, ITinyMessage
        {
            if (deliveryAction == null)
                throw new ArgumentNullException("deliveryAction");

            var token = new TinyMessageSubscriptionToken(this);
            var subscription = new Subscription
            {
                Token = token,
                Accepts = m => m is TMessage,
                Deliver = m => deliveryAction((TMessage)m)
            };
            lock (_lock)
            {
                _subscriptions.Add(subscription);
            }
            return token;
        }

        public void Unsubscribe(TinyMessageSubscriptionToken subscriptionToken)
        {
            if (subscriptionToken == null)
                throw new ArgumentNullException("subscriptionToken");
            lock (_lock)
            {
                _subscriptions.RemoveAll(s => s.Token == subscriptionToken);
            }
        }

        public void Publish<TMessage>(TMessage message) where TMessage : class, ITinyMessage
        {
            if (message == null)
                throw new ArgumentNullException("message");

            List<Subscription> receivers;
            lock (_lock)
            {
                receivers = _subscriptions.Where(s => s.Accepts(message)).ToList();
            }
            foreach (var subscription in receivers)
                subscription.Deliver(message);
        }
    }
}
