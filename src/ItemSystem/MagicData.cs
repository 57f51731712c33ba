/*
 * Serializable pairing of a MagicTypeEnum kind with its MagicLevel.
 */
using System;
using MagicSystem;

namespace ItemSystem
{
  using ItemSystem.Weapon;

  [Serializable]
  public struct MagicData
  {
    public MagicTypeEnum MagicType;
    public MagicLevel MagicLevel;
  }
}
