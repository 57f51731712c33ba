/*
 * Flag log levels; NoSubscriptions (1) and Info (2) combine, so 3 enables both.
 */
using System;

namespace velbevex.Signaler.Core
{
    [Flags]
    public enum SignalLogLevelEnum
    {
        None = 0,
        NoSubscriptions = 1,
        Info = 2
    };
}
