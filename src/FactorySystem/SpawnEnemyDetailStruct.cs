/*
 * Serializable spawn entry with an entity kind, a count, and integer start and stop spawn bounds.
 */
using System;
using ItemSystem;

namespace FactorySystem
{
  [Serializable]
  public struct SpawnEnemyDetailStruct
  {
    public EnemyEntityEnum entityEnum;

    public int count;

    public int startSpawnAt;
  
    public int stopSpawnAt;
  }
}
