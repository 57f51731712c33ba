/*
 * Serializable pairing of an enemy GameObject with a target GameObject.
 */
using System;
using UnityEngine;

namespace Etc
{
  [Serializable]
  public struct EnemyPatrolDetail
  {
    public GameObject Enemy;
    public GameObject Target;
  }
}
