/*
 * Subscription handle: signal key, owning list, optional group, order, and a way to unsubscribe.
 */
namespace velbevex.Signaler.Core
{
    public interface ISubscription
    {
        SignalKey _SignalKey { get; set; }
        System.Collections.IList _SubscriptionList { get; set; }

        long? Group { get; set; }

        long Order { get; set; }

        void UnSubscribe();
    }
}
