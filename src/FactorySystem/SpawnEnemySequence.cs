/*
 * Serializable spawn step: normal, mini-boss and boss SpawnEnemyDetail arrays, a delay before the
 * next sequence and an enemy limit.
 */
using System;
using ItemSystem;

namespace FactorySystem
{
  [Serializable]
  public struct SpawnEnemySequence
  {
    public SpawnEnemyDetail[] spawnEnemyDetailsList;

    public SpawnEnemyDetail[] SpawnMiniBossDetailList;

    public SpawnEnemyDetail[] spawnBossDetailList;

    public float nextSequenceDelayTime;

    public int limitEnemyCount;
  }
}
