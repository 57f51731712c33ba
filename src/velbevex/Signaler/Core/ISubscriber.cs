namespace velbevex.Signaler.Core
{
    /// <summary>
    /// Marks an object that subscribes to signals; Signaler keeps it with each of its
    /// subscriptions.
    /// </summary>
    public interface ISubscriber
    {
    }
}
