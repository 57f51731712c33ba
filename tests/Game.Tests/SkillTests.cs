using System;
using System.Collections.Generic;
using System.Linq;
using BulletSystem;
using CombatSystem;
using FactorySystem;
using MagicSystem;
using MenuSystem;
using PlayerSystem;
using QFSW.MOP2;
using SkillSystem;
using UnityEngine;
using Utilities;
using Xunit;

namespace Game.Tests
{
    /// <summary>Every skill, once owned in a run, hits an enemy in its range.</summary>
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
        /// Into a run with the given starting weapon (any, when -1; its pools come with the run), reusing the last
        /// run while its world lasts. The run is kept quiet: no enemies come, the kills' gems never fill a level (a
        /// level-up pick would pause it), the player faces up. Each case starts with no enemy, no skill owned, no shot
        /// left in the field and full health.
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
                foreach (KeyCode key in new[] { KeyCode.Return, KeyCode.Z, KeyCode.Z }.Concat(Enumerable.Repeat(KeyCode.RightArrow, s_Weapon))
                             .Concat(new[] { KeyCode.Z, KeyCode.Z }))
                    Key(key);
                Assert.True(World.RunUntilMenu(UIType.GameplayHUD, 20));
                s_Run = FactoryController.instance;
                s_Run.ToggleIsNotSpawnEnemy();
                PlayerDataManager.Instance.AddEXP(-1000f);
                Host.Hold(KeyCode.UpArrow);
                Host.Run(0.1f);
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

        /// <summary>Owns the skill the way the debug panel's skill level does (a level-up pick takes the same path).</summary>
        private static void Own(SkillTypeEnum skill)
        {
            ConstantData.OwnSkillLevels[(int)skill] = SkillLevelEnum.Beginner;
            PlayerDataManager.Instance.UpdateSkillStat(skill);
        }

        /// <summary>A rat (10 HP) two steps away, up unless told; it comes to touch the player.</summary>
        private static GameObject Rat(Vector2? side = null) =>
            s_Run.InstantiateRefEnemy("Rat", (Vector2)Player.transform.position + (side ?? Vector2.up) * 2f);

        private static Func<bool> Killed(GameObject rat) => () => !rat.activeInHierarchy || !rat.GetComponent<IActor>().CanTakeDamage();

        /// <summary>The first cast comes Globals.DelaySkillWorking after owning, then one every cooldown (1 s).</summary>
        private static bool WithinCooldown(Func<bool> hit) => Host.RunUntil(hit, Globals.DelaySkillWorking + 1f + 1.5f);

        [Theory]
        [MemberData(nameof(Skills))]
        public void AnOwnedSkillHitsAnEnemyInItsRangeWithinItsCooldown(SkillTypeEnum skill)
        {
            IntoRun(skill <= SkillTypeEnum.Knife ? (int)skill : -1);
            Own(skill);
            GameObject rat = Rat();
            int errors = Host.Exceptions.Count;
            float health = PlayerDataManager.Instance.GetCurrentHealth();
            // The mana shield takes the rat's hit; Alchemist turns the rat into a meal; every other skill kills it.
            Func<bool> hit = skill == SkillTypeEnum.ManaShield
                ? () => !Host.FindActive("ManaShield").Any(g => g.GetComponent<DamageEffectController>()) && PlayerDataManager.Instance.GetCurrentHealth() == health
                : Killed(rat);
            Assert.True(WithinCooldown(hit), skill + " did not hit");
            Assert.Equal(errors, Host.Exceptions.Count);
        }

        [Fact]
        public void AnAimedShotFindsAPooledEnemyWhereverItDiedBefore()
        {
            IntoRun(-1);
            Own(SkillTypeEnum.FireBall);
            GameObject rat = Rat();
            Assert.True(WithinCooldown(Killed(rat)));
            GameObject again = Rat(Vector2.right);
            Assert.Same(rat, again);
            Assert.True(WithinCooldown(Killed(again)));
        }
    }
}
