/*
 * Holds one queued turn: the angle, the wait before it, and its turn time.
 */
using System;

namespace BulletSystem
{
    [Serializable]
    public class RotationDetail
    {
        public float Angle;
        public float DelayDuration;
        public float RotateDuration;
    }
}
