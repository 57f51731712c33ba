/*
 * Response payload holding the ship gun's position and orientation.
 */
using UnityEngine;

namespace velbevex.Signaler.Demos.Demo6
{
    public struct GetShipGunResponse
    {
        public Vector3 position;
        public Quaternion orientation;
    }
}
