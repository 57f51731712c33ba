using System;
using System.Linq;
using ItemSystem;
using MenuSystem;
using UnityEngine;
using UnityEngine.UI;
using Utilities;
using Xunit;

namespace Game.Tests
{
    public class DebugTests
    {
        private static GameObject Widget(string name) => Host.FindActive(name).FirstOrDefault();

        /// <summary>Boots to the main menu and opens the debug panel with its key.</summary>
        private static void OpenPanel()
        {
            World.Boot();
            Assert.True(World.RunUntilMenu(UIType.MainMenu));
            Host.Press(KeyCode.BackQuote);
            Host.Step();
        }

        [Fact]
        public void KeyOpensThePanelAndItsCommandsChangeTheGame()
        {
            OpenPanel();
            bool immortal = ConstantData.IsPlayerCannotTakeDamage;

            Assert.True(UIHost.Click(Widget("toggleImmortalButton")));
            Assert.Equal(!immortal, ConstantData.IsPlayerCannotTakeDamage);
            Host.Press(KeyCode.BackQuote);
            Host.Step();
            Assert.Null(Widget("toggleImmortalButton"));
        }

        [Fact]
        public void AchievementKeyOpensTheAchievementPanel()
        {
            OpenPanel();
            Assert.Null(Widget("FirstTimer"));
            Host.Press(KeyCode.Backslash);
            Host.Step();
            Assert.NotNull(Widget("FirstTimer"));
        }

        [Theory]
        [InlineData(1, typeof(BossEntityEnum))]
        [InlineData(0, typeof(EnemyEntityEnum))]
        public void EnemyTypeChoiceReplacesTheEnemyList(int type, Type names)
        {
            OpenPanel();
            UIHost.Choose(Widget("enemyTypeDropDown"), 1);
            UIHost.Choose(Widget("enemyTypeDropDown"), type);

            Assert.Equal(Enum.GetNames(names), Widget("enemyListDropDown").GetComponent<Dropdown>().options.Select(o => o.text));
        }
    }
}
