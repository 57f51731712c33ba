/*
 * Pairs a UnityAction callback with an integer interval array; unlike its neighbours, it is not
 * marked Serializable.
 */
using UnityEngine.Events;

namespace AudioSystem
{
    public struct BeatEvent
    {
        public UnityAction targetEvent;
        public int[] targetInterval;
    }
}
