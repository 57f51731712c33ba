using System;

namespace velbevex.Signaler.Core
{
    /// <summary>
    /// Names one subscription list: every subscription to the same signal type shares a key.
    /// </summary>
    public struct SignalKey : IEquatable<SignalKey>
    {
        public Type signalType; // the type of the signal the list carries

        public SignalKey(Type signalType)
        {
            this.signalType = signalType;
        }

        public bool Equals(SignalKey other)
        {
            return signalType == other.signalType;
        }

        public override bool Equals(object obj)
        {
            return obj is SignalKey other && Equals(other);
        }

        public override int GetHashCode()
        {
            return signalType == null ? 0 : signalType.GetHashCode();
        }
    }
}
