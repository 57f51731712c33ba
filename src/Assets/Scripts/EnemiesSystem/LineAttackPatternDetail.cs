/*
 * Serializable pair of 2D vectors: a target position offset and a target size.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.EnemiesSystem
{
  [Serializable]
  public struct LineAttackPatternDetail
  {
    public Vector2 targetAddPosition;
    public Vector2 targetSize;
  }
}
