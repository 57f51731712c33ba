/*
 * Serializable Revenger pattern step that pairs an attack kind with MoveAttribute settings for
 * approaching and for during the attack.
 */
using System;
using CombatSystem;
using UnityEngine;

namespace EnemiesSystem.Boss.Revenger
{
  [Serializable]
  public struct RevengerAttackPatternDetail
  {
    public RevengerAttackEnum AttackEnum;
    public MoveAttribute ApproachMove;
    public MoveAttribute MoveWhileAttack;
  }
}
