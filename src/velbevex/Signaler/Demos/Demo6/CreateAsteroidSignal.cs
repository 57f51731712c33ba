/*
 * Signal payload giving a position and size for an asteroid.
 */
using UnityEngine;

namespace velbevex.Signaler.Demos.Demo6
{
    public struct CreateAsteroidSignal
    {
        public Vector3 position;
        public Asteroid.AsteroidSize size;
    }
}
