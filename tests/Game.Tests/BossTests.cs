using System;
using System.Linq;
using CombatSystem;
using FactorySystem;
using ItemSystem;
using MenuSystem;
using SkillSystem;
using UnityEngine;
using UnityEngine.UI;
using Utilities;
using Xunit;

namespace Game.Tests
{
    /// <summary>The six bosses in a run from the start: each comes at its time in its stage's sequence, attacks, dies, and the run ends.</summary>
    public class BossTests
    {
        /// <summary>Plays on until the condition holds, taking the first card at each level-up.</summary>
        private static bool Until(Func<bool> condition, float seconds) => Host.RunUntil(() =>
        {
            if (World.Menu == UIType.ItemSelection) Host.Press(KeyCode.Z);
            return condition();
        }, seconds);

        private static bool Shown(string name, string text) => Host.FindActive(name).Any(g => g.GetComponent<Text>().text == text);

        /// <summary>Boots with every stage unlocked and goes Play → character → weapon → the stage (Right moves on, Z confirms) into the HUD.</summary>
        private static void StartRun(int stage)
        {
            World.Boot();
            UnityEngine.Random.InitState(1);
            World.Save(c => { for (int i = 0; i < 3; i++) FBPP.SetInt(Globals.UnlockedStageSaveString + i, 1); });
            Assert.True(World.RunUntilMenu(UIType.MainMenu));
            Host.Run(1);
            foreach (KeyCode key in new[] { KeyCode.Return, KeyCode.Z, KeyCode.Z, KeyCode.Z }.Concat(Enumerable.Repeat(KeyCode.RightArrow, stage)))
            {
                Host.Press(key);
                Host.Run(1);
            }
            Host.Press(KeyCode.Z);
            Assert.True(World.RunUntilMenu(UIType.GameplayHUD, 20));
            PlayerSystem.PlayerDataManager.Instance.AddEXP(-100000f); // no level-up: only the starting weapon fights the boss
        }

        [Theory]
        [InlineData(BossEntityEnum.RevengerBoss, 0, 240, "BossIndicator")]
        [InlineData(BossEntityEnum.LichBoss, 0, 480, "LichShot")]
        [InlineData(BossEntityEnum.VampireBoss, 1, 240, "BossArea")]
        [InlineData(BossEntityEnum.PuppeteerBoss, 1, 480, "PuppeteerBeam")]
        [InlineData(BossEntityEnum.MassOfMadnessBoss, 2, 240, "BossIndicator")]
        [InlineData(BossEntityEnum.TheQueenBoss, 2, 480, "QueenGuardian")]
        public void TheBossComesAttacksDiesAndTheRunEnds(BossEntityEnum boss, int stage, int time, string attack)
        {
            StartRun(stage);
            FactoryController.instance.SetTimer(time - 1);
            Assert.True(Until(() => Shown("warningSign", "BOSS INCOMING"), 20));
            Assert.True(Until(() => Host.FindActive("Arena(Clone)").Any(), 10));
            GameObject bossObject = Host.FindActive(boss.ToString()).Single(g => g.GetComponent<IActor>() != null);
            Assert.True(Shown("warningSign", boss.ToString().ToUpper()));
            Assert.True(Until(() => Host.FindActive(attack).Any(g => g.transform.parent == ConstantData.entityHolder), 15));

            var actor = bossObject.GetComponent<IActor>();
            actor.ReceiveDamage(150f);
            Assert.InRange(Host.FindActive("bossHealthBarImage").Single().GetComponent<Image>().fillAmount, 0.01f, 0.5f);
            if (boss == BossEntityEnum.TheQueenBoss) // the last boss dies with a Lightning Field out, applied as the debug panel does
            {
                ConstantData.player.GetComponent<PlayerSystem.PlayerStatusController>().HealthRestore(PlayerSystem.PlayerDataManager.Instance.GetCurrentMaxHealth()); // healed as the debug panel heals, so the player lives until the first field is cast
                ConstantData.OwnSkillLevels[(int)SkillTypeEnum.LightningField] = SkillLevelEnum.Beginner;
                PlayerSystem.PlayerDataManager.Instance.UpdateSkillStat(SkillTypeEnum.LightningField);
                Assert.True(Host.RunUntil(() => Host.FindActive("LightningField").Any(g => g.GetComponent<BulletSystem.PlayerBulletController>() != null), 3));
                Host.Run(0.5f); // the next field, cast after the killing blow, is still out when she dies
            }
            ConstantData.KillBossCount = 1; // the stage's other boss counted dead
            actor.ReceiveDamage(1000f);
            Assert.True(World.RunUntilMenu(UIType.SummaryScreen, 3));
            Assert.True(Host.RunUntil(() => !Host.FindActive("Arena(Clone)").Any() && !Host.FindActive("bossHealthBarRootObject").Any(), 3));
            Assert.True(Host.RunUntil(() => ConstantData.currentGameState == GameState.GameOverState, 3));
            Assert.True(ConstantData.FinishedStage[stage]);
        }
    }
}
