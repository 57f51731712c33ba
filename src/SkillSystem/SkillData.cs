/*
 * Serializable pairing of a skill type with that skill's attribute values.
 */
using System;

namespace SkillSystem
{
    [Serializable]
    public struct SkillData
    {
        public SkillTypeEnum SkillTypeEnum;
        public SkillAttribute SkillAttribute;
    }
}
