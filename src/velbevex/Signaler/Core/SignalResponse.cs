namespace velbevex.Signaler.Core
{
    /// <summary>
    /// One reply per subscriber, so a request can gather many replies.
    /// </summary>
    public struct SignalResponse<R>
    {
        public ISubscriber subscriber; // the subscriber that responded
        public R response; // the result of the response
    }
}
