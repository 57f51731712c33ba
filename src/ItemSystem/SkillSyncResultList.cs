/*
 * Serializable struct that wraps a single List of SkillTypeEnum values as its field.
 */
using System;
using System.Collections.Generic;
using SkillSystem;

namespace ItemSystem
{
  using ItemSystem.Weapon;

  [Serializable]
  public struct SkillSyncResultList
  {
    public List<SkillTypeEnum> skillSyncResultList;
  }
}
