/*
 * Serializable spawn entry: which enemy entity to summon and how many.
 */
using System;
using ItemSystem;

namespace EnemiesSystem.Boss.Puppeteer
{
  [Serializable]
  public struct PuppeteerPuppetSpawnDetail
  {
    public EnemyEntityEnum minionEnum;
    public int minionCount;
  }
}
