/*
 * Serializable Vampire pattern step: the attack kind with movement settings for approaching and
 * for while attacking.
 */
using System;
using CombatSystem;

namespace EnemiesSystem.Boss.Vampire
{
  [Serializable]
  public struct VampireAttackPatternDetail
  {
    public VampireAttackEnum AttackEnum;
    public MoveAttribute ApproachMove;
    public MoveAttribute MoveWhileAttack;
  }
}
