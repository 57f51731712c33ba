/*
 * Drives the in-game debug panel through its named widgets and checks the game state that each
 * command changes. Every test first calls Open, which boots to the main menu, can start a run by
 * confirming the first entry on each selection screen, and then toggles the panel with the
 * backquote key. Widgets are looked up by object name among active objects. Do and Choose fail the
 * test at once when the click, the typing or the choice reports false. Enemies and Hp read the
 * factory's live enemy list and the player's current health for the asserts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FactorySystem;
using ItemSystem;
using MenuSystem;
using PlayerSystem;
using SkillSystem;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Utilities;
using Xunit;

namespace Game.Tests
{
    public class DebugTests
    {
        /// <summary>
        /// Yields null when no active object has that name, which lets tests check that a panel is
        /// closed.
        /// </summary>
        private static GameObject Widget(string name) => Host.FindActive(name).FirstOrDefault();

        private static void Press(KeyCode key)
        {
            // Step after Press runs one frame while the key is down, so the key is read before the
            // test goes on.
            Host.Press(key);
            Host.Step();
        }

        /// <summary>Clicks the widget, or types text into it.</summary>
        internal static void Do(string widget, string text = null) =>
            Assert.True(text == null ? UIHost.Click(Widget(widget)) : UIHost.Type(Widget(widget), text));

        /// <summary>
        /// The index counts dropdown options, so tests that pass an enum value cast to int rely on
        /// the options being listed in enum order.
        /// </summary>
        private static void Choose(string widget, int index) => Assert.True(UIHost.Choose(Widget(widget), index));

        private static List<GameObject> Enemies => FactoryController.instance.GetCurrentEnemyList();

        private static float Hp => PlayerDataManager.Instance.GetCurrentHealth();

        /// <summary>Boots to the main menu (and into a run of the first stage) and opens the panel with its key.</summary>
        internal static void Open(bool inRun = true)
        {
            World.Boot();
            Assert.True(World.RunUntilMenu(UIType.MainMenu));
            // Return leaves the title screen, and the four Z presses confirm Play and then the
            // first entry on the character, weapon and stage screens.
            if (inRun)
            {
                Host.Run(1f);
                Press(KeyCode.Return);
                Host.Run(1f);
                for (int i = 0; i < 4; i++) { Press(KeyCode.Z); Host.Run(1f); }
                Assert.True(World.RunUntilMenu(UIType.GameplayHUD));
            }
            // The same key toggles the panel closed again, as the first test checks at its end.
            Press(KeyCode.BackQuote);
        }

        [Fact]
        public void KeyOpensThePanelInARunAndItSpawnsAndClearsEnemies()
        {
            Open();
            Do("enemyNumberInputField", "3");
            Do("enemyPositionXInputField", "2");
            Do("enemyPositionYInputField", "-1");
            Do("enemySpawnButton");
            // Three enemies typed with position (2, -1) must all stand exactly at that point, with
            // z taken as 0.
            Assert.Equal(3, Enemies.Count(e => e.transform.position == new Vector3(2f, -1f)));

            Do("enemyClearButton");
            Assert.Empty(Enemies);

            // Picks the last normal-enemy name, so the switch to bosses below has to move the
            // selection.
            Choose("enemyListDropDown", Enum.GetNames(typeof(EnemyEntityEnum)).Length - 1);
            Choose("enemyTypeDropDown", 1); // bosses: fewer entries, the first is chosen
            // The count field still holds 3 from before the clear, so three bosses spawn.
            Do("enemySpawnButton");
            Assert.Equal(3, Enemies.Count(e => e.name == BossEntityEnum.RevengerBoss.ToString()));
            Press(KeyCode.BackQuote);
            // Once the panel is toggled off, its spawn button is no longer among the active
            // objects.
            Assert.Null(Widget("enemySpawnButton"));
        }

        [Fact]
        public void AchievementKeyOpensTheAchievementPanel()
        {
            Open(false);
            // Open(false) leaves the game on the main menu, where the achievement entry is not
            // shown until its own key is pressed.
            Assert.Null(Widget("FirstTimer"));
            Press(KeyCode.Backslash);
            Assert.NotNull(Widget("FirstTimer"));
        }

        [Theory]
        [InlineData(1, typeof(BossEntityEnum))]
        [InlineData(0, typeof(EnemyEntityEnum))]
        public void EnemyTypeChoiceReplacesTheEnemyList(int type, Type names)
        {
            Open(false);
            // Choosing 1 first makes the next choice a real change even when type is 0, so the
            // list is rebuilt in both cases.
            Choose("enemyTypeDropDown", 1);
            Choose("enemyTypeDropDown", type);

            // The options must match the enum names one for one, in declaration order.
            Assert.Equal(Enum.GetNames(names), Widget("enemyListDropDown").GetComponent<Dropdown>().options.Select(o => o.text));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DamageHurtsUnlessImmortalAndHealRestores(bool immortal)
        {
            Open();
            float full = Hp;
            // Immortality is switched on before the damage, so the damage command must leave
            // health at full.
            if (immortal) Do("toggleImmortalButton");
            Do("healAndDamageValueInputField", "5");
            Do("damageButton");
            Assert.Equal(immortal ? full : full - 5f, Hp);
            // Healing by the same 5 restores full health, for example 100 → 95 → 100, and it does
            // not go past full in the immortal case.
            Do("healButton");
            Assert.Equal(full, Hp);
        }

        [Fact]
        public void StatAndSkillCommandsSetAndReset()
        {
            Open();
            float damage = PlayerDataManager.Instance.GetCurrentPlayerDamage();
            Choose("statusListDropDown", (int)BonusTypeEnum.Damage);
            Do("statusNumberInputField", "10");
            Do("statusApplyButton");
            Assert.Equal(damage + 10f, PlayerDataManager.Instance.GetCurrentPlayerDamage());
            // Sets one level by hand so that the reset has something to clear.
            ConstantData.OwnBonusLevels[0] = 1;
            Do("statusResetButton");
            Assert.All(ConstantData.OwnBonusLevels, level => Assert.Equal(0, level));

            int fireBall = (int)SkillTypeEnum.FireBall;
            Choose("skillListDropDown", fireBall);
            Choose("skillLevelDropDown", (int)SkillLevelEnum.Intermediate);
            Do("skillApplyButton");
            Assert.Equal(SkillLevelEnum.Intermediate, ConstantData.OwnSkillLevels[fireBall]);
            Do("skillResetButton");
            Assert.Equal(SkillLevelEnum.NotLearned, ConstantData.OwnSkillLevels[fireBall]);
            // The skill reset clears owned levels but keeps the tried level that the apply step
            // set.
            Assert.Equal(SkillLevelEnum.Intermediate, ConstantData.TrySkillLevels[fireBall]); // tried levels stay
        }

        [Fact]
        public void TimerAndEnemyMovementCommands()
        {
            Open();
            Do("enemyClearButton");
            // The timer is switched off before the value is applied, so it holds at the set time
            // while the game runs.
            Do("toggleTimerButton");
            Do("timeValueInputField", "100");
            Do("applyTimeButton");
            Host.Run(2f);
            Assert.Equal(99, ConstantData.secondTimer); // stopped: the next tick would show 100
            Do("toggleTimerButton");
            // Once the timer is switched back on, 1.1 s is enough for one tick to show 100.
            Host.Run(1.1f);
            Assert.Equal(100, ConstantData.secondTimer);

            Do("enemyNumberInputField", "1");
            Do("enemySpawnButton");
            // Uses the last entry of the list after a one-enemy spawn into a cleared field.
            var agent = Enemies.Last().GetComponent<NavMeshAgent>();
            Do("enemySpeedInputField", "50");
            Do("applyEnemySpeedButton");
            // Records the agent speed for the value 50, so the value 100 must give exactly twice
            // that.
            float half = agent.speed;
            Do("toggleEnemyMove");
            Do("enemySpeedInputField", "100");
            Do("applyEnemySpeedButton");
            Assert.Equal(0f, agent.speed); // the stop flag zeroes any speed
            Do("toggleEnemyMove");
            // The speed field still holds 100, so applying again after the stop is lifted must
            // give double the speed that 50 gave.
            Do("applyEnemySpeedButton");
            Assert.True(half > 0f && agent.speed == 2f * half);
        }
    }
}
