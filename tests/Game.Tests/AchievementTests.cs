/*
 * Checks that achievements unlock, stay unlocked and reach the GOG Galaxy stats. Each test boots
 * the game itself, clears the shared unlock array, then drives play through Host and DebugTests or
 * calls an AchievementHelper check directly. A Galaxy achievement id is the enum index plus one,
 * as a string.
 */
using System;
using System.Linq;
using AchievementSystem;
using PcPlatformApi;
using SkillSystem;
using UnityEngine;
using UnityEngine.UI;
using Utilities;
using Xunit;
using static AchievementSystem.AchievementEnum;

namespace Game.Tests
{
    public class AchievementTests
    {
        /// <summary>
        /// Indexed by (int)AchievementEnum. The tests clear this same array in place, so the game
        /// sees those changes.
        /// </summary>
        private static bool[] Unlocked => ConstantData.UnlockedAchievements;

        /// <summary>Toggles the achievement panel with its key and returns FirstTimer's line when it is open.</summary>
        private static string FirstTimerLine()
        {
            // The key toggles the panel, so the first call opens it and the next one closes it.
            // The frame step lets it draw. A closed panel shows no FirstTimer line, so the method
            // returns null.
            Host.Press(KeyCode.Backslash);
            Host.Step();
            return UIHost.VisibleTexts().FirstOrDefault(t => t.StartsWith(FirstTimer + ":"));
        }

        [Fact]
        public void FirstDeathUnlocksFirstTimerWhichTheGogAndThePanelGetAndIsReadAfterARestart()
        {
            DebugTests.Open();
            Assert.False(Unlocked[(int)FirstTimer]);
            Assert.Equal("FirstTimer: locked", FirstTimerLine());
            FirstTimerLine(); // closes the panel again
            // Types 1000 into the debug panel's amount field and applies it as damage, which is
            // enough to kill the player.
            DebugTests.Do("healAndDamageValueInputField", "1000");
            DebugTests.Do("damageButton");
            Assert.True(Host.RunUntil(() => ConstantData.currentGameState == GameState.GameOverState, 10f));
            Assert.True(Unlocked[(int)FirstTimer]);
            Assert.True(GalaxyManager.Instance.StatsAndAchievements.GetAchievement(((int)FirstTimer + 1).ToString()));

            // Clearing the array in memory before a fresh boot shows that the unlock is read back
            // from storage on start.
            Array.Clear(Unlocked, 0, Unlocked.Length);
            Player.Game.Boot();
            Assert.True(World.RunUntilMenu(MenuSystem.UIType.MainMenu));
            Assert.True(Unlocked[(int)FirstTimer]);
            Assert.Equal("FirstTimer: unlocked", FirstTimerLine());
        }

        /// <summary>
        /// The cases sit on the tier thresholds: 499 kills reach no tier, and 500 reach the first.
        /// </summary>
        [Theory]
        [InlineData(499, 0)]
        [InlineData(500, 1)]
        [InlineData(5000, 2)]
        [InlineData(50_000, 3)]
        public void KillCountUnlocksEveryTierItReachesAndNeverLocksAgain(int kills, int tiers)
        {
            World.Boot("Main");
            Array.Clear(Unlocked, 0, Unlocked.Length);
            ConstantData.EnemiesKillCount = kills;
            AchievementHelper.CheckKillCount();
            // A second check with zero kills shows that a lower count never re-locks a tier.
            ConstantData.EnemiesKillCount = 0;
            AchievementHelper.CheckKillCount();

            Assert.Equal(tiers, new[] { Hunter, Destroyer, Annihilator }.Count(a => Unlocked[(int)a]));
        }

        [Fact]
        public void PerfectionComesWithTheLastOtherUnlock()
        {
            World.Boot("Main");
            Array.Fill(Unlocked, true);
            Unlocked[(int)Perfection] = Unlocked[(int)FirstTimer] = Unlocked[(int)Overflow] = false;

            // With one other achievement still locked, Perfection must stay locked. The burst
            // check at Globals.BurstCountAchievement brings in the last one, and Perfection with
            // it.
            AchievementHelper.CheckDead();
            Assert.False(Unlocked[(int)Perfection]);
            ConstantData.CurrentBurstCount = Globals.BurstCountAchievement;
            AchievementHelper.CheckUseBurst();
            Assert.True(Unlocked[(int)Perfection]);
            Assert.True(GalaxyManager.Instance.StatsAndAchievements.GetAchievement(((int)Perfection + 1).ToString()));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SkillLearningNeedsEverySkillTried(bool allTried)
        {
            World.Boot("Main");
            Array.Clear(Unlocked, 0, Unlocked.Length);
            Array.Fill(ConstantData.TrySkillLevels, SkillLevelEnum.Beginner);
            if (!allTried) ConstantData.TrySkillLevels[(int)SkillTypeEnum.LifeSeed] = SkillLevelEnum.NotLearned;

            AchievementHelper.CheckTrySkill();
            // Resets the shared skill array so that later tests start with nothing tried.
            Array.Clear(ConstantData.TrySkillLevels, 0, ConstantData.TrySkillLevels.Length);
            Assert.Equal(allTried, Unlocked[(int)SkillLearning]);
        }

        [Fact]
        public void GogUnlockCheckAndResetGoThroughGalaxy()
        {
            World.Boot("Main");
            Host.Step();
            var galaxy = GalaxyManager.Instance.StatsAndAchievements;
            Array.Clear(Unlocked, 0, Unlocked.Length);
            Unlocked[(int)FirstTimer] = true;

            GogExtend.Instance.UnlockAchievementGog(Hunter);
            Assert.True(galaxy.GetAchievement(((int)Hunter + 1).ToString()));
            // The check copies Galaxy's state into the array. FirstTimer was set only locally, so
            // it drops out and only Hunter remains.
            GogExtend.Instance.CheckUnlockAchievementGog();
            Assert.Equal(new[] { Hunter }, Enum.GetValues<AchievementEnum>().Where(a => Unlocked[(int)a]));
            GogExtend.Instance.ResetAchievement();
            GogExtend.Instance.CheckUnlockAchievementGog();
            Assert.DoesNotContain(true, Unlocked);
        }
    }
}
