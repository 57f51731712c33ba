/*
 * Serializable attack pattern entry: an attack behavior index plus the MoveAttribute settings for
 * approaching and for moving while attacking.
 */
using System;
using CombatSystem;
using UnityEngine;

namespace Assets.Scripts.EnemiesSystem
{
  [Serializable]
  public struct AttackMockerPatternDetail
  {
    public int attackBehaviorIndex;
    public MoveAttribute ApproachMove;
    public MoveAttribute MoveWhileAttack;
  }
}
