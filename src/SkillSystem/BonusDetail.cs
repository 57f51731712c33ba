/*
 * Serializable bonus entry: which bonus type applies and its value.
 */
using System;
using ItemSystem;

namespace SkillSystem
{
    [Serializable]
    public struct BonusDetail
    {
        public BonusTypeEnum BonusTypeEnum;
        public float Value;
    }
}
