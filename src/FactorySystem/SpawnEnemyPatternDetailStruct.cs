/*
 * Serializable pattern that groups SpawnEnemyDetailStruct entries under one integer spawn
 * interval.
 */
using System;

namespace FactorySystem
{
  [Serializable]
  public struct SpawnEnemyPatternDetailStruct
  {
    public SpawnEnemyDetailStruct[] SpawnEnemyDetailStructList;
    public int spawnInterval;
  }
}
