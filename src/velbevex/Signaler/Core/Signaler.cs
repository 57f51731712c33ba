using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace velbevex.Signaler.Core
{
    /// <summary>
    /// The one signal hub. Subscriptions are kept in a list per signal type; a broadcast calls
    /// every handler in that list, lowest Order first and in subscription order among equal
    /// orders, so one signal reaches all its subscribers. A handler's true marks the signal as
    /// handled and is counted, but never stops the others from receiving it.
    /// </summary>
    public class Signaler
    {
        private static Signaler _instance;

        public static Signaler Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Signaler();
                }

                return _instance;
            }
        }

        private Dictionary<SignalKey, IList> _subscriptionLists = new Dictionary<SignalKey, IList>();

        public MessageSubscription<S> Subscribe<S>(ISubscriber subscriber, MessageAction<S> action)
        {
            SignalKey signalKey = new SignalKey(typeof(S));

            if (!_subscriptionLists.TryGetValue(signalKey, out IList subscriptionList))
            {
                subscriptionList = new List<MessageSubscription<S>>();
                _subscriptionLists.Add(signalKey, subscriptionList);
            }

            MessageSubscription<S> subscription = new MessageSubscription<S>(subscriber, action)
            {
                _SignalKey = signalKey,
                _SubscriptionList = subscriptionList
            };
            subscriptionList.Add(subscription);

            return subscription;
        }

        /// <summary>
        /// A null group reaches every subscription; a group reaches only the subscriptions of that
        /// group. Returns how many handlers returned true.
        /// </summary>
        public int Broadcast<S>(IBroadcaster broadcaster, S signal, long? group = null)
        {
            if (!_subscriptionLists.TryGetValue(new SignalKey(typeof(S)), out IList subscriptionList))
            {
                return 0;
            }

            // A sorted copy is walked, so handlers may subscribe or unsubscribe while it runs.
            List<MessageSubscription<S>> subscriptions = ((List<MessageSubscription<S>>)subscriptionList)
                .OrderBy(subscription => subscription.Order)
                .ToList();

            int handledCount = 0;

            foreach (MessageSubscription<S> subscription in subscriptions)
            {
                if (group.HasValue && subscription.Group != group)
                {
                    continue;
                }

                if (subscription.Action(signal))
                {
                    handledCount++;
                }
            }

            return handledCount;
        }

        /// <summary>
        /// For signals that carry no data: subscribers receive the default value of S.
        /// </summary>
        public int Broadcast<S>(IBroadcaster broadcaster)
        {
            return Broadcast<S>(broadcaster, default(S));
        }

        /// <summary>
        /// Drops every subscription of every signal type.
        /// </summary>
        public void Purge()
        {
            foreach (IList subscriptionList in _subscriptionLists.Values)
            {
                subscriptionList.Clear();
            }

            _subscriptionLists.Clear();
        }
    }
}
