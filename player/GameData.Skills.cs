using System;
using System.Collections.Generic;
using System.Linq;
using DataManagerSystem;
using SkillSystem;
using UnityEngine;
using static SkillSystem.SkillTypeEnum;
using Object = UnityEngine.Object;

namespace Player
{
    internal static partial class GameData
    {
        /// <summary>The skills whose hits do more than damage: slow, stun, knockback, pierce, chain, damage over time (every 0.5 s).</summary>
        private static readonly Dictionary<SkillTypeEnum, AdditionAttribute> SkillAdditions = new Dictionary<SkillTypeEnum, AdditionAttribute>
        {
            [IceBlast] = new AdditionAttribute { slowPower = 50f, slowDuration = 2f },
            [AbsoluteZero] = new AdditionAttribute { stunPercent = 100f, stunDuration = 2f },
            [StoneGaze] = new AdditionAttribute { stunPercent = 100f, stunDuration = 1f },
            [ManaOrb] = new AdditionAttribute { knockBackDistance = 1f },
            [Garlic] = new AdditionAttribute { knockBackDistance = 1f, spawnObjectDamageFrequency = 0.5f },
            [GravityField] = new AdditionAttribute { spawnObjectDamageFrequency = 0.5f },
            [LightningField] = new AdditionAttribute { spawnObjectDamageFrequency = 0.5f },
            [SparkArrow] = new AdditionAttribute { _isChain = true },
            [WindBoomerang] = new AdditionAttribute { pierceCount = 1 },
            [WindCutter] = new AdditionAttribute { pierceCount = -1 },
            [LeafBlade] = new AdditionAttribute { pierceCount = -1 },
            [CompassWind] = new AdditionAttribute { pierceCount = -1 },
            [Whirlwind] = new AdditionAttribute { pierceCount = -1 },
            [Tornado] = new AdditionAttribute { pierceCount = -1 }
        };

        /// <summary>
        /// The skills that combine others, each offered once every skill it requires is at Ultimate: two tier-2 skills
        /// made of two tier-1 magic skills, and one tier-3 skill that requires a tier-2 one. Every other skill is tier 1.
        /// </summary>
        private static readonly Dictionary<SkillTypeEnum, SkillTypeEnum[]> SkillRequirements = new Dictionary<SkillTypeEnum, SkillTypeEnum[]>
        {
            [Tornado] = new[] { WindCutter, GroundShake },
            [Flamethrower] = new[] { FireBall, WindCutter },
            [Storm] = new[] { Tornado, ThunderStrike }
        };

        /// <summary>Every skill's details, and every magic skill controller's prefabs and values from GameAssets.SkillFields.</summary>
        static partial void SkillData()
        {
            Make.Set(Object.FindObjectOfType<ItemDataManager>(), "skillDetailSciptableObjectList",
                Enum.GetValues(typeof(SkillTypeEnum)).Cast<SkillTypeEnum>().Select(Skill).ToArray());
            var controllers = Object.FindObjectOfType<PlayerSkillController>().GetComponentsInChildren<MonoBehaviour>(true);
            foreach (var skill in GameAssets.SkillFields)
            foreach (var (field, value) in skill.Value)
                Make.Set(controllers.First(c => c.GetType().Name == skill.Key + "Controller"), field, value);
        }

        /// <summary>
        /// A skill with its SkillRequirements (or none) and one attribute entry per level (Beginner..Ultimate_B): each
        /// level needs the one before it (both ultimates need the ultimate path) and adds 5 damage. One shot or area a
        /// cast, but BurningBullet's rounds go out in all 8 of its directions.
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
                    Damage = 5f + 5f * (int)level, SecondaryDamage = 5f, Size = 1f, Amount = skill == BurningBullet ? 8 : 1, Speed = 10, Cooldown = 1f,
                    CriticalDamage = 50f
                },
                AdditionAttribute = SkillAdditions.TryGetValue(skill, out var addition) ? addition : default
            }).ToArray();
            return Make.Data<SkillDetailSciptableObject>(skill.ToString(), ("SkillTypeEnum", skill),
                ("SkillUnlockRequireList", SkillRequirements.TryGetValue(skill, out var require) ? require : new SkillTypeEnum[0]),
                ("SkillAttributeList", levels), ("itemIcon", new Sprite { name = skill + "Icon" }), ("itemCost", 10), ("buildingUnlockRequirement", 1));
        }
    }
}
