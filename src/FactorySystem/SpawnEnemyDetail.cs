/*
 * Serializable spawn entry: the enemy entity kind and how many to spawn.
 */
using System;
using ItemSystem;

namespace FactorySystem
{
  [Serializable]
  public struct SpawnEnemyDetail
  {
    public EnemyEntityEnum entityEnum;
    public int entityCount;
  }
}
