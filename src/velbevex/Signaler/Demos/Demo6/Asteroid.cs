using UnityEngine;

namespace velbevex.Signaler.Demos.Demo6
{
    public class Asteroid : MonoBehaviour
    {
        /// <summary>
        /// From the largest asteroid down to the smallest.
        /// </summary>
        public enum AsteroidSize
        {
            Large,
            Medium,
            Small
        }
    }
}
