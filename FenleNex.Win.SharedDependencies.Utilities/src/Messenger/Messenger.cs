using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using log4net;

namespace FenleNex.Win.SharedDependencies.Utilities.Messenger
{
    /// <summary>
    /// A simple in-memory message bus.
    /// </summary>
    public static class Messenger
    {
        /// <summary>
        /// Logger is named after the declaring type, Messenger.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// A dictionary of subscribed messages and their subscriptions.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, ConcurrentBag<Subscription>> _subscriptions = new ConcurrentDictionary<Type, ConcurrentBag<Subscription>>();

        /// <summary>
        /// A dictionary of the latest known states of each of the application's
        /// services. This is used to provide new subscribers with the current
        /// state of the system going forward.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, object> _currentState = new ConcurrentDictionary<Type, object>();

        /// <summary>
        /// Subscribes to a message.
        /// </summary>
        /// <typeparam name="TMessage">
        /// The type of message to subscribe to.
        /// </typeparam>
        /// <param name="subscriber">
        /// The object subscribing to the message. This object must also be
        /// provided when unsubscribing.
        /// </param>
        /// <param name="action">
        /// The action to execute when this message type is published to the
        /// bus.
        /// </param>
        /// <param name="resendLatest">
        /// Whether or not to automatically send the latest version of this
        /// message to the subscriber. This is <c>false</c> by default.
        /// </param>
        public static void Subscribe<TMessage>(object subscriber, Action<object> action, bool resendLatest = false)
        {
            // The existence check and TryAdd are separate steps, so two first subscribers may
            // race; TryAdd keeps whichever bag arrives first and the indexer then reads that one.
            if (!_subscriptions.ContainsKey(typeof(TMessage)))
            {
                _subscriptions.TryAdd(typeof(TMessage), new ConcurrentBag<Subscription>());

                var subscription = new Subscription(subscriber, action);
                lock (_subscriptions) _subscriptions[typeof(TMessage)].Add(subscription);

                if (resendLatest)
                {
                    // Immediately send the latest message to the new subscriber.
                    if (!_currentState.ContainsKey(typeof(TMessage)))
                        return;

                    // Replay runs synchronously on the subscribing thread, before Subscribe
                    // returns, and only when a state for this exact type has been stored.
                    subscription.Action(_currentState[typeof(TMessage)]);
                }
            }
            else
            {
                var subscription = new Subscription(subscriber, action);
                lock (_subscriptions) _subscriptions[typeof(TMessage)].Add(subscription);

                if (resendLatest)
                {
                    // Immediately send the latest message to the new subscriber.
                    if (!_currentState.ContainsKey(typeof(TMessage)))
                        return;

                    subscription.Action(_currentState[typeof(TMessage)]);
                }
            }
        }

        /// <summary>
        /// Publishes a message to the bus: every subscriber of <typeparamref name="TMessage" />
        /// gets it, on the sending thread, and it is kept as the latest state of its type for
        /// subscribers that ask for a resend.
        /// </summary>
        /// <typeparam name="TMessage">
        /// The type of the message.
        /// </typeparam>
        /// <param name="message">
        /// The message to publish.
        /// </param>
        public static void Send<TMessage>(TMessage message)
        {
            _currentState[typeof(TMessage)] = message;

            if (_subscriptions.TryGetValue(typeof(TMessage), out var subscriptions))
            {
                foreach (var subscription in subscriptions)
                    subscription.Action(message);
            }
        }

        /// <summary>
        /// Unsubscribes <paramref name="subscriber" /> from messages of the type
        /// <typeparamref name="TMessage" />.
        /// </summary>
        /// <typeparam name="TMessage">
        /// The type of the message.
        /// </typeparam>
        /// <param name="subscriber">
        /// The subscribing object that was provided when subscribing to the
        /// message.
        /// </param>
        public static void Unsubscribe<TMessage>(object subscriber)
        {
            // The copy and the swap hold the same lock as the adds in Subscribe, so a subscription
            // added meanwhile is not left behind in the replaced bag.
            lock (_subscriptions)
            {
                if (_subscriptions.TryGetValue(typeof(TMessage), out var subscriptions))
                {
                    // Subscribers are matched by reference, so the same object instance passed to
                    // Subscribe must be passed here; one call removes every subscription it holds for
                    // this type.
                    var remaining = new ConcurrentBag<Subscription>(subscriptions.Where(s => s.Subscriber != subscriber));
                    // TryUpdate swaps the bag read above, which no other thread can replace while
                    // the lock is held.
                    _subscriptions.TryUpdate(typeof(TMessage), remaining, subscriptions);
                }
            }
        }
    }
}
