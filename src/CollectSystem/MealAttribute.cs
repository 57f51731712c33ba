/*
 * Serializable meal entry: the sprite to show and a float heal amount.
 */
using System;
using UnityEngine;

namespace CollectSystem
{
  [Serializable]
  public struct MealAttribute
  {
    public Sprite MealSprite;
    public float HealAmount;
  }
}
