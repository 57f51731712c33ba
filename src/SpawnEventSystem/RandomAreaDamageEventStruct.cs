using System;
using UnityEngine;

namespace SpawnEventSystem
{
    /// <summary>
    /// Damage areas dropped at random spots, repeated over several rounds.
    /// </summary>
    [Serializable]
    public struct RandomAreaDamageEventStruct
    {
        public GameObject areaPrefab;
        public float damage;
        public int areaCount;
        public float delayBeforeSpawn;
        
        // spawn area at random location in the map
        public int roundCount;
        /// <summary>
        /// Wait in seconds between rounds when roundCount is above one.
        /// </summary>
        public float delayBetweenRound;
        
        /// <summary>
        /// Time in whole seconds.
        /// </summary>
        public int spawnAt; // spawn at $ seconds
    }
}
