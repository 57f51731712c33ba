namespace velbevex.Signaler.Demos.Demo3
{
    public struct SaySomething
    {
        /// <summary>
        /// Read according to filterType.
        /// </summary>
        public long[] filter; // the filter the sender wants to limit sending to
        public FilterType filterType; // the filter type (AND, OR...)
        public string text;
    }
}
