/*
 * Walks the menus by key presses and checks the screen reached, the text shown and the shared
 * ConstantData values that each choice changes. Start resets the total corruption level, boots,
 * writes the given key and int pairs into the save through FBPP, waits for the main menu and
 * presses Return to leave the title. Keys presses one key for one frame and then runs 1.2 s, so
 * each screen change finishes before the next key or assert. Building, Options and Level are
 * shorthands for reaching a building, reaching an options row and building a level save key. Tests
 * that swap the static default-unlock arrays restore them in finally blocks.
 */
using System;
using System.Linq;
using ItemSystem;
using MenuSystem;
using MenuSystem.BuildingHub;
using PlayerSystem;
using UnityEngine;
using UnityEngine.UI;
using Utilities;
using Xunit;

namespace Game.Tests
{
    /// <summary>The menu jobs, from the start: title, main menu, selection into a run, town and its buildings, bestiary, tutorial, options.</summary>
    public class MenuTests
    {
        /// <summary>Boots with a save file (the given ints under their keys), leaves the title screen and waits on the main menu.</summary>
        private static void Start(params (string key, int value)[] save)
        {
            // A static value that the temple test raises; setting it here makes every boot start
            // from zero.
            ConstantData.CorruptionTotalLevel = 0;
            World.Boot();
            // The pairs are written in order, so if a key is repeated the last value wins.
            World.Save(_ => { foreach (var (key, value) in save) FBPP.SetInt(key, value); });
            Assert.True(World.RunUntilMenu(UIType.MainMenu));
            Host.Run(0.5f);
            Keys(KeyCode.Return);
        }

        /// <summary>Presses each key for a frame, then lets the screen settle.</summary>
        private static void Keys(params KeyCode[] keys)
        {
            foreach (KeyCode key in keys)
            {
                Host.Press(key);
                Host.Step();
                Host.Run(1.2f);
            }
        }

        /// <summary>
        /// Needs an exact match with a visible text; the credits test uses Contains when only part
        /// of a text is known.
        /// </summary>
        private static bool Shows(string text) => UIHost.VisibleTexts().Contains(text);

        /// <summary>Opens the hub from the main menu, then the building i steps to the right.</summary>
        private static void Building(int steps)
        {
            // Down then Z selects the second main-menu row, the town hub (row 1 in the theory
            // below).
            Keys(KeyCode.DownArrow, KeyCode.Z);
            Assert.Equal(UIType.BuildingHub, World.Menu);
            // Right steps move through the buildings in the order TownHall, Tavern, Windmill,
            // Marketplace, Temple, Blacksmith, as the build theory lists them.
            for (int i = 0; i < steps; i++) Keys(KeyCode.RightArrow);
            Keys(KeyCode.Z);
        }

        /// <summary>
        /// The key is the building-level save prefix with the building's enum value appended.
        /// </summary>
        private static string Level(BuildingTypeEnum b) => Globals.BuildingLevelSaveString + (int)b;

        [Fact]
        public void TitleLeadsToTheMainMenuAndQuitEndsTheProgram()
        {
            Start();
            Assert.True(Shows("Play") && Shows("Quit"));

            // Five downs reach row 5, one past the Tutorial row, which is Quit.
            Keys(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Z);
            Assert.True(Host.HasQuit);
        }

        [Theory]
        [InlineData(0, UIType.CharacterSelection)]
        [InlineData(1, UIType.BuildingHub)]
        [InlineData(2, UIType.Bestiary)]
        [InlineData(3, UIType.Option)]
        [InlineData(4, UIType.Tutorial)]
        public void EachMainMenuButtonOpensItsScreenAndBackReturns(int downs, UIType screen)
        {
            Start();
            // The number of downs equals the row index of the button, from Play at 0 to Tutorial
            // at 4.
            for (int i = 0; i < downs; i++) Keys(KeyCode.DownArrow);
            Keys(KeyCode.Z);
            Assert.Equal(screen, World.Menu);

            Keys(KeyCode.Escape);
            Assert.Equal(UIType.MainMenu, World.Menu);
        }

        [Fact]
        public void PlayGoesThroughCharacterWeaponAndStageIntoTheRun()
        {
            Start();
            // Z opens Play, Right moves to the second character (Hunter), and Z confirms it.
            Keys(KeyCode.Z, KeyCode.RightArrow, KeyCode.Z);
            Assert.Equal(UIType.WeaponSelection, World.Menu);
            Assert.Equal(PlayerCharacterEnum.Hunter, ConstantData.CharacterEnum);

            // The second weapon is Sword.
            Keys(KeyCode.RightArrow, KeyCode.Z);
            Assert.Equal(UIType.StageSelection, World.Menu);
            Assert.Equal(SkillSystem.SkillTypeEnum.Sword, ConstantData.StartWeapon);

            // Escape goes back to the weapon screen, Z confirms it again, and Right selects the
            // second stage, so StageIndex becomes 1.
            Keys(KeyCode.Escape, KeyCode.Z, KeyCode.RightArrow);
            // The last Z is pressed without the settle time so that the brief loading text can
            // still be caught within 1 s.
            Host.Press(KeyCode.Z);
            Assert.True(Host.RunUntil(() => Shows("Loading..."), 1f));
            Assert.Equal(1, ConstantData.StageIndex);
        }

        [Fact]
        public void ALockedCharacterShowsQuestionMarksAndIsNotChosen()
        {
            int[] unlocked = Globals.UnlockedCharacterIndexByDefault;
            // Leaves only the first character unlocked, so the second one, reached with Right, is
            // locked.
            Globals.UnlockedCharacterIndexByDefault = new[] { 0 };
            try
            {
                Start();
                Keys(KeyCode.Z, KeyCode.RightArrow);
                Assert.True(Shows("???") && Shows("This character is locked."));

                Keys(KeyCode.Z);
                // Confirming a locked character keeps the character screen open.
                Assert.Equal(UIType.CharacterSelection, World.Menu);
            }
            finally { Globals.UnlockedCharacterIndexByDefault = unlocked; }
        }

        [Fact]
        public void TheHubShowsTheTownAndWrapsToTheLastBuilding()
        {
            // With 7 wood and the Temple at level 1, the hub shows the wood count, "Level 1/2" for
            // the Temple and "Level 0/2" for unbuilt buildings.
            Start((Globals.ResourceWoodSaveString, 7), (Level(BuildingTypeEnum.Temple), 1));
            Keys(KeyCode.DownArrow, KeyCode.Z);
            Assert.True(Shows("7") && Shows("Temple") && Shows("Level 1/2") && Shows("Level 0/2"));

            // Left from the first building wraps to the last one, the Blacksmith.
            Keys(KeyCode.LeftArrow, KeyCode.Z);
            Assert.Equal(UIType.Blacksmith, World.Menu);
            Keys(KeyCode.Escape);
            Assert.Equal(UIType.BuildingHub, World.Menu);
        }

        [Theory]
        [InlineData(0, BuildingTypeEnum.TownHall)]
        [InlineData(1, BuildingTypeEnum.Tavern)]
        [InlineData(2, BuildingTypeEnum.Windmill)]
        [InlineData(3, BuildingTypeEnum.Marketplace)]
        [InlineData(4, BuildingTypeEnum.Temple)]
        [InlineData(5, BuildingTypeEnum.Blacksmith)]
        public void EachBuildingIsBuiltAndUpgradedWithResourcesUpToItsMaxLevel(int steps, BuildingTypeEnum type)
        {
            // Each resource starts at 30. Building drops iron from 30 to 20, and after the upgrade
            // all 90 units are spent.
            Start((Globals.ResourceWoodSaveString, 30), (Globals.ResourceIronSaveString, 30), (Globals.ResourceGoldSaveString, 30));
            Building(steps);
            Keys(KeyCode.Z);
            Assert.Equal(1, ConstantData.BuildingLevel[(int)type]);
            Assert.Equal(20, ConstantData.ResourceAmountIron);

            // Two Z presses are needed for the upgrade to level 2.
            Keys(KeyCode.Z, KeyCode.Z);
            Assert.Equal(2, ConstantData.BuildingLevel[(int)type]);
            Assert.Equal(0, ConstantData.ResourceAmountWood + ConstantData.ResourceAmountIron + ConstantData.ResourceAmountGold);
        }

        [Fact]
        public void BuildingIsRefusedWithoutEnoughResources()
        {
            // With gold at 9 the Marketplace build is refused and no wood is spent.
            Start((Globals.ResourceWoodSaveString, 10), (Globals.ResourceIronSaveString, 10), (Globals.ResourceGoldSaveString, 9));
            Building(3);
            Keys(KeyCode.Z);
            Assert.Equal(0, ConstantData.BuildingLevel[(int)BuildingTypeEnum.Marketplace]);
            Assert.Equal(10, ConstantData.ResourceAmountWood);
        }

        [Theory]
        [InlineData(10, 1)]
        [InlineData(9, 0)]
        public void MarketplaceSellsAOneRunBonusForGoldOnly(int gold, int bought)
        {
            // The Marketplace at level 1 sells a bonus for 10 gold. With 10 gold, one is bought
            // and gold falls to 0. With 9 gold, nothing is bought and 9 remains.
            Start((Globals.ResourceGoldSaveString, gold), (Level(BuildingTypeEnum.Marketplace), 1));
            Building(3);
            Assert.False(Shows("SOLD OUT"));

            Keys(KeyCode.Z);
            // TemporaryBonusLevel counts the bought one-run bonuses.
            Assert.Equal(bought, ConstantData.TemporaryBonusLevel.Sum());
            Assert.Equal(gold - 10 * bought, ConstantData.ResourceAmountGold);
            // The offer shows SOLD OUT only after it has been bought.
            Assert.Equal(bought == 1, Shows("SOLD OUT"));
        }

        [Fact]
        public void TempleRaisesAndLowersACorruptionWithinItsLevelsAndFillsTheRewardBar()
        {
            Start((Level(BuildingTypeEnum.Temple), 1));
            Building(4);
            // Two E presses leave the first corruption at 1, so with the Temple at level 1 the
            // second press is capped and MAX is shown.
            Keys(KeyCode.E, KeyCode.E);
            Assert.Equal(1, ConstantData.CorruptionLevels[0]);
            Assert.Equal(1, ConstantData.CorruptionTotalLevel);
            Assert.True(Shows("Reward +10%") && Shows("MAX"));
            // At total level 1 the reward bar fill is 1/8, compared to three decimal places.
            Assert.Equal(1f / 8, Host.FindActive("corruptionRewardBarDisplay").Single().GetComponent<Image>().fillAmount, 3);

            // Two Q presses bring the total back to 0, the second at zero changing nothing, and
            // the reward reads +0%.
            Keys(KeyCode.Q, KeyCode.Q);
            Assert.Equal(0, ConstantData.CorruptionTotalLevel);
            Assert.True(Shows("Reward +0%"));
        }

        [Fact]
        public void TownHallSellsPermanentUpgradesUpToItsLevelAndRefundsThemAfterConfirm()
        {
            Start((Globals.ResourceGoldSaveString, 30), (Level(BuildingTypeEnum.TownHall), 1));
            Building(0);
            // Z twice buys the first permanent bonus for 10 gold, so gold goes from 30 to 20.
            Keys(KeyCode.Z, KeyCode.Z);
            Assert.Equal(1, ConstantData.PermanentBonusLevels[0]);
            Assert.Equal(20, ConstantData.ResourceAmountGold);

            // F asks for a refund through a Confirmation screen.
            Keys(KeyCode.F);
            Assert.Equal(UIType.Confirmation, World.Menu);
            // Left then Z confirms, the same pairing used to save in the options test. Every level
            // is refunded, and gold returns to 30.
            Keys(KeyCode.LeftArrow, KeyCode.Z);
            Assert.Equal(UIType.TownHall, World.Menu);
            Assert.Equal(0, ConstantData.PermanentBonusLevels.Sum());
            Assert.Equal(30, ConstantData.ResourceAmountGold);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void BlacksmithAndTavernUnlockAWeaponOrACharacterForGold(bool tavern)
        {
            // Keeps both static default arrays so that the finally block can restore them after
            // narrowing both to index 0.
            int[] characters = Globals.UnlockedCharacterIndexByDefault, weapons = Globals.UnlockedWeaponIndexByDefault;
            Globals.UnlockedCharacterIndexByDefault = Globals.UnlockedWeaponIndexByDefault = new[] { 0 };
            try
            {
                Start((Globals.ResourceGoldSaveString, 15), (Level(tavern ? BuildingTypeEnum.Tavern : BuildingTypeEnum.Blacksmith), 1));
                Building(tavern ? 1 : 5);
                // The first Z spends nothing: gold stays at 15.
                Keys(KeyCode.Z);
                Assert.Equal(15, ConstantData.ResourceAmountGold);

                // Down then Z unlocks entry 1 for 10 gold, leaving 5. Only the Tavern shows
                // "Unlocked!" with the name Hunter.
                Keys(KeyCode.DownArrow, KeyCode.Z);
                Assert.True((tavern ? ConstantData.UnlockedCharacter : ConstantData.UnlockedWeapon)[1]);
                Assert.Equal(5, ConstantData.ResourceAmountGold);
                Assert.Equal(tavern, Shows("Unlocked!") && Shows("Hunter"));

                // With 5 gold left, entry 2 is not unlocked and the message is gone.
                Keys(KeyCode.Z, KeyCode.DownArrow, KeyCode.Z);
                Assert.False(Shows("Unlocked!"));
                Assert.False((tavern ? ConstantData.UnlockedCharacter : ConstantData.UnlockedWeapon)[2]);
            }
            finally
            {
                Globals.UnlockedCharacterIndexByDefault = characters;
                Globals.UnlockedWeaponIndexByDefault = weapons;
            }
        }

        [Fact]
        public void WindmillExchangesWoodForGold()
        {
            Start((Globals.ResourceWoodSaveString, 25), (Level(BuildingTypeEnum.Windmill), 1));
            Building(2);
            // Three Up presses reach the exchange that turns 20 wood into 2 gold, leaving 25 − 20
            // = 5 wood.
            Keys(KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.Z);
            Assert.Equal(5, ConstantData.ResourceAmountWood);
            Assert.Equal(2, ConstantData.ResourceAmountGold);
        }

        [Fact]
        public void BestiaryListsTheEnemiesWithLockedEntriesHidden()
        {
            // Only the Chicken entry is unlocked in the save, so the other entries stay hidden
            // behind "???".
            Start((Globals.IsUnlockBestiaryEntrySaveString + (int)EnemyEntityEnum.Chicken, 1));
            Keys(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Z);
            Assert.True(Shows("Chicken") && Shows("???"));
            Assert.False(Shows("Dummy") || Shows("Rat"));

            // The first Down reaches the Chicken row, whose description then shows.
            Keys(KeyCode.DownArrow);
            Assert.True(Shows("A Chicken"));

            Keys(KeyCode.DownArrow); // a locked entry after it
            Assert.False(Shows("A Chicken"));
            Assert.True(Shows("Defeat this enemy to unlock its entry."));
        }

        [Fact]
        public void TutorialMenuShowsEachTutorialForThePlatform()
        {
            Start();
            // Four downs reach the Tutorial row.
            Keys(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Z);
            Assert.True(Shows("Move") && Shows("Move (PC controls)"));

            Keys(KeyCode.DownArrow);
            Assert.True(Shows("Level up (PC controls)"));
        }

        /// <summary>Opens the options from the main menu and moves down to the given row.</summary>
        private static void Options(int row)
        {
            // Three downs reach the Options row.
            Keys(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Z);
            Assert.Equal(UIType.Option, World.Menu);
            for (int i = 0; i < row; i++) Keys(KeyCode.DownArrow);
        }

        [Fact]
        public void CreditsScrollUntilAnyKey()
        {
            Start();
            // Row 6 of the options is Credits.
            Options(6);
            Keys(KeyCode.Z);
            Assert.Equal(UIType.Credits, World.Menu);
            Assert.True(Host.RunUntil(() => UIHost.VisibleTexts().Any(t => t.Contains("CREDITS")), 5f));

            // Space, as any key, stops the credits and returns to the options.
            Keys(KeyCode.Space);
            Assert.Equal(UIType.Option, World.Menu);
        }

        [Theory]
        [InlineData(true, 1)]
        [InlineData(false, 0)]
        public void LeavingOptionsUnsavedAsksToSaveOrDiscard(bool save, int mode)
        {
            Start();
            Options(0);
            // Right on row 0 changes the window mode from 0 to 1 without saving, so Escape asks
            // first.
            Keys(KeyCode.RightArrow, KeyCode.Escape);
            Assert.Equal(UIType.Confirmation, World.Menu);

            // Left then Z saves, keeping mode 1. Z alone discards, returning to mode 0.
            Keys(save ? new[] { KeyCode.LeftArrow, KeyCode.Z } : new[] { KeyCode.Z });
            Assert.Equal(UIType.MainMenu, World.Menu);
            Assert.Equal(mode, ConstantData.SelectedWindowModeIndexForSave);
        }

        [Fact]
        public void ResetAllDataAsksThenClearsTheProgress()
        {
            Start((Globals.ResourceGoldSaveString, 50), (Level(BuildingTypeEnum.Tavern), 2));
            // Row 4 is the full reset. Z asks, and Left then Z confirms, clearing the 50 gold and
            // the Tavern level.
            Options(4);
            Keys(KeyCode.Z, KeyCode.LeftArrow, KeyCode.Z);
            Assert.Equal(UIType.OK, World.Menu);
            Assert.Equal(0, ConstantData.ResourceAmountGold + ConstantData.BuildingLevel.Sum());

            Keys(KeyCode.Z);
            Assert.Equal(UIType.Option, World.Menu);

            Keys(KeyCode.Z); // asked again, a double click confirms once
            GameObject confirm = Host.FindActive("confirmButton").Single();
            // Two clicks on the same confirm button must still lead to one OK screen, which one Z
            // leaves.
            UIHost.Click(confirm);
            UIHost.Click(confirm);
            Host.Run(1.2f);
            Assert.Equal(UIType.OK, World.Menu);
            Keys(KeyCode.Z);
            Assert.Equal(UIType.Option, World.Menu);
        }

        [Fact]
        public void WhatWasBuiltSetAndSavedIsLoadedAfterARestart()
        {
            // Building the Marketplace uses 10 of each resource, so gold goes from 15 to 5.
            Start((Globals.ResourceWoodSaveString, 10), (Globals.ResourceIronSaveString, 10), (Globals.ResourceGoldSaveString, 15));
            Building(3);
            Keys(KeyCode.Z, KeyCode.Escape, KeyCode.Escape);
            Options(1);
            // On the options screen, Right sets resolution index 1 on row 1, Left lowers the
            // volume on row 2, and Z on row 5 stores the settings.
            Keys(KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Z);

            // Clears the in-memory values, so the asserts after the reboot can only pass if the
            // values are loaded from the save.
            ConstantData.BuildingLevel[(int)BuildingTypeEnum.Marketplace] = 0;
            ConstantData.ResourceAmountGold = ConstantData.SelectedResolutionIndexForSave = 0;
            Player.Game.Boot();
            Assert.True(World.RunUntilMenu(UIType.MainMenu));
            Assert.Equal(1, ConstantData.BuildingLevel[(int)BuildingTypeEnum.Marketplace]);
            Assert.Equal(5, ConstantData.ResourceAmountGold);
            Assert.Equal(1, ConstantData.SelectedResolutionIndexForSave);
            Assert.Equal(0.9f, ConstantData.BGMVolume, 3);
        }
    }
}
