using System;
using System.Linq;
using DataManagerSystem;
using SkillSystem;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Player
{
    internal static partial class GameData
    {
        static partial void SkillData()
        {
            Make.Set(Object.FindObjectOfType<ItemDataManager>(), "skillDetailSciptableObjectList",
                Enum.GetValues(typeof(SkillTypeEnum)).Cast<SkillTypeEnum>().Select(Skill).ToArray());
        }

        /// <summary>
        /// A skill with no prerequisite and one attribute entry per level (Beginner..Ultimate_B): each level needs the one
        /// before it (both ultimates need the ultimate path) and adds 5 damage.
        /// </summary>
        private static SkillDetailSciptableObject Skill(SkillTypeEnum skill)
        {
            var levels = Enum.GetValues(typeof(SkillLevelEnum)).Cast<SkillLevelEnum>().Skip(1).Select(level => new SkillAttribute
            {
                DetailAttribute = new DetailAttribute
                {
                    SkillLevel = level, Name = skill.ToString(), description = (level == SkillLevelEnum.Beginner ? "A " : level + " ") + skill,
                    levelUnlockRequire = level >= SkillLevelEnum.Ultimate_A ? SkillLevelEnum.UltimatePath : level - 1
                },
                MainAttribute = new MainAttribute
                {
                    Damage = 5f + 5f * (int)level, SecondaryDamage = 5f, Size = 1f, Amount = 1, Speed = 10, Cooldown = 1f, CriticalDamage = 50f
                }
            }).ToArray();
            return Make.Data<SkillDetailSciptableObject>(skill.ToString(), ("SkillTypeEnum", skill),
                ("SkillUnlockRequireList", new SkillTypeEnum[0]), ("SkillAttributeList", levels), ("itemIcon", new Sprite { name = skill + "Icon" }), ("itemCost", 10), ("buildingUnlockRequirement", 1));
        }
    }
}
