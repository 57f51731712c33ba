/*
 * Serializable Puppeteer pattern step: the attack kind plus movement settings for approaching and
 * for during the attack.
 */
using System;
using CombatSystem;

namespace EnemiesSystem.Boss.Puppeteer
{
  [Serializable]
  public struct PuppeteerAttackPatternDetail
  {
    public PuppeteerAttackEnum AttackEnum;
    public MoveAttribute ApproachMove;
    public MoveAttribute MoveWhileAttack;
  }
}
