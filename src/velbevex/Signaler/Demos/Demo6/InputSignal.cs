/*
 * Input actions are powers of two, so several can share InputSignal's int field; for example,
 * TurnLeft | Fire = 17.
 */
using System;

namespace velbevex.Signaler.Demos.Demo6
{
    public enum Action
    {
        None=0,
        TurnLeft=1,
        TurnRight=2,
        Thrust=4,
        CeaseThrust=8,
        Fire=16,
    }

    public struct InputSignal
    {
        public int action;
    }
}
