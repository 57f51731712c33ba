using System;
using System.Collections.Generic;
using System.Linq;
using BulletSystem;
using CombatSystem;
using MagicSystem;
using FactorySystem;
using MenuSystem;
using PlayerSystem;
using QFSW.MOP2;
using SkillSystem;
using UnityEngine;
using Utilities;
using Xunit;

namespace Game.Tests
{
    /// <summary>Every skill, owned in a run, hits an enemy in its range.</summary>
    public class SkillTests
    {
        public static IEnumerable<object[]> Skills => Enum.GetValues(typeof(SkillTypeEnum)).Cast<object>().Select(s => new[] { s });

        private static FactoryController s_Run;
        private static int s_Weapon;

        private static GameObject Player => ConstantData.player;

        private static void Key(KeyCode key)
        {
            Host.Press(key);
            Host.Run(1f);
        }

        /// <summary>
        /// Into a run whose starting weapon is the given one (any, when -1), reusing the last case's run while its world
        /// lasts: enemies stop coming and are cleared, every skill is reset and unowned (but the weapon asked for), the
        /// player is healed back to level 1, and stray shots are left time to fly off.
        /// </summary>
        private static void IntoRun(int weapon)
        {
            if (s_Run == null || s_Run != FactoryController.instance || weapon >= 0 && weapon != s_Weapon)
            {
                s_Weapon = Math.Max(weapon, 0);
                World.Boot();
                UnityEngine.Random.InitState(1);
                ConstantData.OwnSkillLevels = new SkillLevelEnum[ConstantData.OwnSkillLevels.Length];
                ConstantData.OwnBonusLevels = new int[ConstantData.OwnBonusLevels.Length];
                ConstantData.IsPlayerInvincible = false;
                World.Save(c => { for (int i = 0; i < 5; i++) FBPP.SetInt(Globals.UnlockedWeaponSaveString + i, 1); });
                Assert.True(World.RunUntilMenu(UIType.MainMenu));
                Host.Run(1);
                Key(KeyCode.Return);
                Key(KeyCode.Z);
                Key(KeyCode.Z);
                for (int i = 0; i < s_Weapon; i++) Key(KeyCode.RightArrow);
                Key(KeyCode.Z);
                Key(KeyCode.Z);
                Assert.True(World.RunUntilMenu(UIType.GameplayHUD, 20));
                s_Run = FactoryController.instance;
                s_Run.ToggleIsNotSpawnEnemy();
                PlayerDataManager.Instance.AddEXP(-1000f);
                Host.Hold(KeyCode.UpArrow);
                Host.Step();
                Host.Release(KeyCode.UpArrow);
            }
            s_Run.ClearEnemy();
            for (int i = 0; i < 5 && World.Menu == UIType.ItemSelection; i++) Key(KeyCode.Z);
            UnityEngine.Object.FindObjectOfType<PlayerSkillController>().ResetVariable();
            ConstantData.OwnSkillLevels = new SkillLevelEnum[ConstantData.OwnSkillLevels.Length];
            foreach (var shot in UnityEngine.Object.FindObjectsOfType<PoolableMonoBehaviour>()
                         .Where(p => p is PlayerBulletController || p is DamageEffectController || p is LifeSeedBullet || p is BulletToPositionController))
                shot.Release();
            Player.GetComponent<PlayerStatusController>().HealthRestore(1000f);
        }

        /// <summary>Owns the skill the way a level-up pick or the debug panel does.</summary>
        private static void Own(SkillTypeEnum skill, SkillLevelEnum level = SkillLevelEnum.Beginner)
        {
            ConstantData.OwnSkillLevels[(int)skill] = level;
            PlayerDataManager.Instance.UpdateSkillStat(skill);
        }

        /// <summary>A rat two steps in front of the player (who faces up); it comes to touch.</summary>
        private static GameObject Rat() => s_Run.InstantiateRefEnemy("Rat", (Vector2)Player.transform.position + Vector2.up * 2f);

        [Theory]
        [MemberData(nameof(Skills))]
        public void AnOwnedSkillHitsAnEnemyInItsRangeWithinItsCooldown(SkillTypeEnum skill)
        {
            IntoRun(skill <= SkillTypeEnum.Knife ? (int)skill : -1);
            Own(skill);
            GameObject rat = Rat();
            float health = PlayerDataManager.Instance.GetCurrentHealth();
            // The mana shield only takes the rat's hit; Alchemist turns the rat into a meal; every other skill kills it (10 HP).
            Func<bool> hit = skill == SkillTypeEnum.ManaShield
                ? () => !Host.FindActive("ManaShield").Any(g => g.GetComponent<DamageEffectController>() != null) && PlayerDataManager.Instance.GetCurrentHealth() == health
                : () => !rat.activeInHierarchy || !rat.GetComponent<IActor>().CanTakeDamage();
            Assert.True(Host.RunUntil(hit, Globals.DelaySkillWorking + 1f + 1.5f), skill + " did not hit " + string.Join(" | ", Host.Exceptions.Select(e => e.GetType().Name + ": " + e.Message + e.StackTrace.Split((char)10).FirstOrDefault()).Distinct().Take(5)) + " menu " + World.Menu + " pos " + rat.transform.position + " p " + Player.transform.position + " " + rat.activeInHierarchy);
        }
    }
}
