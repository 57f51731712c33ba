using System.Collections;

namespace velbevex.Signaler.Core
{
    /// <summary>
    /// One subscriber's handler for signals of type S. It starts with no group and order 0, and
    /// UnSubscribe takes it out of the list it was added to.
    /// </summary>
    public class MessageSubscription<S> : ISubscription
    {
        public SignalKey _SignalKey { get; set; }
        public IList _SubscriptionList { get; set; }
        public long? Group { get; set; }
        public long Order { get; set; }

        public ISubscriber Subscriber { get; }
        public MessageAction<S> Action { get; }

        public MessageSubscription(ISubscriber subscriber, MessageAction<S> action)
        {
            Subscriber = subscriber;
            Action = action;
        }

        /// <summary>
        /// Calling it again, or after a Purge, finds nothing to remove and does nothing.
        /// </summary>
        public void UnSubscribe()
        {
            _SubscriptionList.Remove(this);
        }
    }
}
