/*
 * Signal payload naming the friendly object an asteroid hit, and where.
 */
using UnityEngine;

namespace velbevex.Signaler.Demos.Demo6
{
    public struct AsteroidHitFriendlySignal
    {
        public IFriendly friendly;
        public Vector3 position;
    }
}
