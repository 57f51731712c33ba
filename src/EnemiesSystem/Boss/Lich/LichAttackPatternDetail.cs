/*
 * Serializable Lich pattern step: the attack to use, plus movement settings for approaching and
 * for during the attack.
 */
using System;
using CombatSystem;
using UnityEngine;

namespace EnemiesSystem.Boss.Lich
{
  [Serializable]
  public struct LichAttackPatternDetail
  {
    public LichAttackEnum AttackEnum;
    public MoveAttribute ApproachMove;
    public MoveAttribute MoveWhileAttack;
  }
}
