using System.Linq;
using CombatSystem;
using FactorySystem;
using ItemSystem;
using MenuSystem;
using PlayerSystem;
using UnityEngine;
using UnityEngine.UI;
using Utilities;
using Xunit;

namespace Game.Tests
{
    /// <summary>The six bosses in a run from the start: each comes at its time in its stage's sequence, attacks, dies, and the run ends.</summary>
    public class BossTests
    {
        private static float Health => PlayerDataManager.Instance.GetCurrentHealth();

        /// <summary>Plays on until the condition holds, taking the first card at each level-up.</summary>
        private static bool Until(System.Func<bool> condition, float seconds) => Host.RunUntil(() =>
        {
            if (World.Menu == UIType.ItemSelection) Host.Press(KeyCode.Z);
            return condition();
        }, seconds);

        private static string Text(string name) => Host.FindActive(name).Single().GetComponent<Text>().text;

        /// <summary>Boots with every stage unlocked and goes Play → character → weapon → the stage (Right moves on, Z confirms) into the HUD.</summary>
        private static void StartRun(int stage)
        {
            World.Boot();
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
        }

        [Theory]
        [InlineData(BossEntityEnum.RevengerBoss, 0, 240)]
        [InlineData(BossEntityEnum.LichBoss, 0, 480)]
        [InlineData(BossEntityEnum.VampireBoss, 1, 240)]
        [InlineData(BossEntityEnum.PuppeteerBoss, 1, 480)]
        [InlineData(BossEntityEnum.MassOfMadnessBoss, 2, 240)]
        [InlineData(BossEntityEnum.TheQueenBoss, 2, 480)]
        public void TheBossComesAttacksDiesAndTheRunEnds(BossEntityEnum boss, int stage, int time)
        {
            var log = new System.IO.StreamWriter("/tmp/boss-" + boss + ".log") { AutoFlush = true }; System.Console.SetOut(log);
            StartRun(stage);
            FactoryController.instance.SetTimer(time - 1);
            Assert.True(Until(() => Host.FindActive("warningSign").Any() && Text("warningSign") == "BOSS INCOMING", 15), $"{ConstantData.checkSpawnTimer} {ConstantData.secondTimer} {ConstantData.IsBossAlive} {Host.SceneObjects().Count(g => g.name == "warningSign")} {Host.SceneObjects().Count(g => g.name == "RevengerBoss")}");
            FactoryController.instance.ClearEnemy();
            Assert.True(Until(() => ConstantData.IsBossAlive, 8));
            GameObject bossObject = Host.FindActive(boss.ToString()).Single(g => g.GetComponent<IActor>() != null);
            Assert.Equal(boss.ToString().ToUpper(), Text("warningSign"));
            float health = Health;
            Assert.True(Until(() => Health < health, 15), $"{boss} did not hurt the player");
            var actor = bossObject.GetComponent<IActor>();
            actor.ReceiveDamage(150f);
            Assert.InRange(Host.FindActive("bossHealthBarImage").Single().GetComponent<Image>().fillAmount, 0.01f, 0.5f);
            ConstantData.KillBossCount = 1;
            actor.ReceiveDamage(1000f);
            Assert.True(World.RunUntilMenu(UIType.SummaryScreen, 3));
            Assert.True(Host.RunUntil(() => ConstantData.currentGameState == GameState.GameOverState, 3));
            Assert.True(ConstantData.FinishedStage[stage]);
        }
    }
}
