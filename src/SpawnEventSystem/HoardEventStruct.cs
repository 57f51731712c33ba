/*
 * Serializable spawn event: how many enemies of one type appear, and at what time.
 */
using System;
using ItemSystem;

namespace SpawnEventSystem
{
    [Serializable]
    public struct HoardEventStruct
    {
        public EnemyEntityEnum enemyType;
        public int enemyCount;
        public int spawnAt; // spawn at $ seconds
    }
}
