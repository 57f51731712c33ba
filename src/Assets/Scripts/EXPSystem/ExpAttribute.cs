/*
 * Serializable pairing of an animation clip with a float experience amount.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.EXPSystem
{
  [Serializable]
  public struct ExpAttribute
  {
    public AnimationClip ExpClip;
    public float ExpAmount;
  }
}
