/*
 * Serializable movement settings: a MoveType, a float duration and a float ExecuteDistant.
 */
using System;

namespace CombatSystem
{
  [Serializable]
  public struct MoveAttribute
  {
    public MoveType MoveType;
    public float MoveDuration;
    public float ExecuteDistant;
  }
}
