namespace velbevex.Signaler.Core
{
    /// <summary>
    /// Marks an object that broadcasts signals; every broadcast names its sender.
    /// </summary>
    public interface IBroadcaster
    {
    }
}
