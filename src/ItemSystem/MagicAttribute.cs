/*
 * Serializable magic entry: level, name, main and addition attributes, an inspector text-area
 * description and a required unlock level.
 */
using System;
using SkillSystem;
using UnityEngine;

namespace ItemSystem
{
  using ItemSystem.Weapon;

  [Serializable]
  public struct MagicAttribute
  {
    public MagicLevel MagicLevel;
    public String Name;
    public MainAttribute MainAttribute;
    public AdditionAttribute AdditionAttribute;
    [TextArea]
    public string description;
    public MagicLevel levelUnlockRequire;
  }
}
