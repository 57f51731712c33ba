/*
 * Plays whole runs, from stage selection through gameplay to game over, and checks HUD text,
 * pooled objects and shared ConstantData and PlayerDataManager values. StartRun boots, seeds
 * Unity's random generator with 1, clears the static owned skill and bonus levels and
 * invincibility, writes unlocks for five characters, five weapons and three stages into the save,
 * and then goes through the selection screens in SelectRun. Play advances the game in half-second
 * steps and presses Z whenever the level-up pick is open, so the run is not left paused. Many
 * tests then set ConstantData fields or call managers directly to reach a state quickly.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Scripts.CollectSystem;
using CollectSystem;
using DataManagerSystem;
using EXPSystem;
using FactorySystem;
using ItemSystem;
using MapSystem;
using MenuSystem;
using MenuSystem.BuildingHub;
using PlayerSystem;
using SkillSystem;
using UnityEngine;
using UnityEngine.UI;
using Utilities;
using Xunit;

namespace Game.Tests
{
    /// <summary>A run from the start: stage selection into gameplay, the run's jobs, game over and back.</summary>
    public class RunTests
    {
        /// <summary>
        /// Becomes null once the run has been left, as the pause test checks.
        /// </summary>
        private static GameObject Player => ConstantData.player;
        private static PlayerDataManager Data => PlayerDataManager.Instance;

        /// <summary>
        /// Boots with every character, weapon and stage unlocked, goes Play → character → weapon → stage with keys
        /// (Right moves to the next entry, Z confirms) and runs until the HUD is up.
        /// </summary>
        private static void StartRun(int character = 0, int weapon = 0, int stage = 0, Action<FBPPConfig> save = null)
        {
            World.Boot();
            // A fixed seed makes spawns and card deals repeat from run to run.
            UnityEngine.Random.InitState(1);
            // New arrays of the same length reset every entry to its default, zero.
            ConstantData.OwnSkillLevels = new SkillLevelEnum[ConstantData.OwnSkillLevels.Length];
            ConstantData.OwnBonusLevels = new int[ConstantData.OwnBonusLevels.Length];
            ConstantData.IsPlayerInvincible = false;
            World.Save(c =>
            {
                for (int i = 0; i < 5; i++) FBPP.SetInt(Globals.UnlockedCharacterSaveString + i, 1);
                for (int i = 0; i < 5; i++) FBPP.SetInt(Globals.UnlockedWeaponSaveString + i, 1);
                for (int i = 0; i < 3; i++) FBPP.SetInt(Globals.UnlockedStageSaveString + i, 1);
                // The caller's extra entries are written after the unlocks, so they can change
                // them.
                save?.Invoke(c);
            });
            Assert.True(World.RunUntilMenu(UIType.MainMenu));
            Host.Run(1);
            Key(KeyCode.Return);
            SelectRun(character, weapon, stage);
        }

        /// <summary>From the main menu: Play, then each selection screen, then the loading and the prepare countdown.</summary>
        private static void SelectRun(int character, int weapon, int stage)
        {
            Key(KeyCode.Z);
            // For each screen, presses Right that many times and then Z, so 0 picks the first
            // entry.
            foreach (int steps in new[] { character, weapon, stage })
            {
                for (int i = 0; i < steps; i++) Key(KeyCode.RightArrow);
                Key(KeyCode.Z);
            }
            // Up to 20 s covers the loading and the prepare countdown.
            Assert.True(World.RunUntilMenu(UIType.GameplayHUD, 20));
            Host.Run(0.2f);
        }

        private static void Key(KeyCode key)
        {
            Host.Press(key);
            Host.Run(1f);
        }

        /// <summary>Plays on for the given seconds (or until the condition holds), taking the first card at each level-up.</summary>
        private static bool Play(float seconds, Func<bool> until = null)
        {
            // Steps in 0.5 s increments, so Play(11) makes 22 steps and checks the condition
            // before each step and once more at the end.
            for (float t = 0; t < seconds; t += 0.5f)
            {
                if (until != null && until()) return true;
                if (World.Menu == UIType.ItemSelection) Host.Press(KeyCode.Z);
                Host.Run(0.5f);
            }
            // Without a condition, the result is always false.
            return until != null && until();
        }

        /// <summary>Waits for gameplay (no pick open), then hits the player directly.</summary>
        private static void Hit(float damage)
        {
            // Waits up to 5 s for the HUD with time running, so the damage does not land while a
            // pick has paused the game.
            Play(5, () => World.Menu == UIType.GameplayHUD && Time.timeScale > 0f);
            // Called as a direct hit; the tests that set IsPlayerInvincible still see health drop
            // from it.
            Player.GetComponent<PlayerStatusController>().ReceiveDirectDamage(damage);
        }

        /// <summary>The active objects of that name handed out by the pools (the pools' holder objects left out).</summary>
        private static int Active(string name) =>
            Host.FindActive(name).Count(g => g.transform.parent == null || g.transform.parent.GetComponent<QFSW.MOP2.MasterObjectPooler>() == null);

        /// <summary>
        /// Single fails the test if the field is missing or appears twice.
        /// </summary>
        private static string HudText(string field) => Host.FindActive(field).Single().GetComponent<Text>().text;

        [Fact]
        public void StageSelectionLoadsTheMapAndCountsDownIntoTheHud()
        {
            World.Boot();
            Assert.True(World.RunUntilMenu(UIType.MainMenu));
            Host.Run(1);
            Key(KeyCode.Return);
            // Three Z presses confirm Play, the first character and the first weapon. The
            // unsettled fourth press on the stage lets the loading text be caught within 3 s.
            Key(KeyCode.Z);
            Key(KeyCode.Z);
            Key(KeyCode.Z);
            Host.Press(KeyCode.Z);
            Assert.True(Host.RunUntil(() => Host.FindActive("LoadingText").Any(), 3));
            Assert.True(World.RunUntilMenu(UIType.Prepare, 10));
            // The map generator must have 49 sprite renderers, and the player must start at the
            // origin.
            Assert.Equal(49, UnityEngine.Object.FindObjectOfType<MapGenerator>().GetComponentsInChildren<SpriteRenderer>().Length);
            Assert.Equal(Vector3.zero, Player.transform.position);
            Assert.True(World.RunUntilMenu(UIType.GameplayHUD, 8));
            Host.Run(2.5f);
            // After about 2.5 s of gameplay the clock reads 0:02, the level is 1, and health is
            // full at 100.
            Assert.Equal("0:02", HudText("timeCounter"));
            Assert.Equal("1", HudText("levelText"));
            Assert.Equal("0", HudText("goldCount"));
            Assert.Equal(1f, Host.FindActive("healthBar").Single().GetComponent<Image>().fillAmount);
            Assert.Equal(0f, Host.FindActive("expBar").Single().GetComponent<Image>().fillAmount);
            Assert.Equal(100f, Data.GetCurrentHealth());
            Assert.Equal(GameState.GameplayState, ConstantData.currentGameState);
        }

        [Fact]
        public void PlayerMovesWithTheKeysInsideTheMapAndTheCameraFollows()
        {
            StartRun();
            // Invincibility keeps the player alive for the 12 s of held movement.
            ConstantData.IsPlayerInvincible = true;
            Host.Hold(KeyCode.RightArrow);
            Host.Hold(KeyCode.UpArrow);
            Play(12);
            Host.Release(KeyCode.RightArrow);
            Host.Release(KeyCode.UpArrow);
            Host.Run(0.1f);
            Bounds map = CameraSystem.BoundHelper.GetCurrentMapBound();
            Vector3 position = Player.transform.position;
            // Holding Right and Up drives the player to the map's top-right bound, within 0.1 on
            // each axis, and the camera follows past 5 on both axes.
            Assert.InRange(position.x, map.max.x - 0.1f, map.max.x + 0.1f);
            Assert.InRange(position.y, map.max.y - 0.1f, map.max.y + 0.1f);
            Assert.True(Camera.main.transform.position.x > 5f && Camera.main.transform.position.y > 5f);
        }

        [Fact]
        public void EnemiesComeByTheSequenceChaseShootExplodeAndTheEventsHappen()
        {
            StartRun();
            // Each flag latches with |= once its object has been seen during the 11 s.
            bool bullet = false, explosion = false, hoard = false, area = false, closer = false;
            float firstDistance = -1f;
            Play(11, () =>
            {
                var enemies = FactoryController.instance.GetCurrentEnemyList();
                // The first distance is taken when the list first has an enemy. Closer holds once
                // the first-listed enemy is more than 2 units nearer, for example under 8 when it
                // started at 10.
                if (firstDistance < 0 && enemies.Count > 0) firstDistance = Vector2.Distance(enemies[0].transform.position, Player.transform.position);
                closer |= enemies.Count > 0 && Vector2.Distance(enemies[0].transform.position, Player.transform.position) < firstDistance - 2f;
                bullet |= Active("EnemyBullet") > 0;
                explosion |= Active("Explosion") > 0;
                hoard |= Active("Hoard") > 0;
                area |= Active("AreaDamage1") > 0;
                // Returning false keeps Play running the full 11 s, so every flag has time to
                // latch.
                return false;
            });
            Assert.True(closer && bullet && explosion && hoard && area, $"{closer} {bullet} {explosion} {hoard} {area}");
            Assert.True(PlayerDataManager.Instance.GetCurrentHealth() < 100f);
        }

        [Fact]
        public void StandingOutsideTheBossArenaHurts()
        {
            StartRun();
            Data.AddEXP(-100000f); // no level-up pick pauses the run while the boss comes
            ConstantData.IsPlayerInvincible = true;
            // The timer is set so that the boss becomes alive within 15 s of play.
            FactoryController.instance.SetTimer(239);
            Assert.True(Play(15, () => ConstantData.IsBossAlive));
            float health = Data.GetCurrentHealth();
            Play(2);
            // Two seconds inside the arena cost no health.
            Assert.Equal(health, Data.GetCurrentHealth());
            // Holding Right for 9 s takes the player out of the arena. The damage there gets past
            // the invincible flag, and the player ends 8 to 10.1 units right of the arena centre.
            Host.Hold(KeyCode.RightArrow);
            Play(9);
            Host.Release(KeyCode.RightArrow);
            Assert.True(Data.GetCurrentHealth() <= health - 15f, "outside for 3 s: 5, then 10, then 15 damage");
            Assert.InRange(Player.transform.position.x - CameraSystem.BoundHelper.GetArenaPosition().x, 8f, 10.1f);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        [InlineData(4)]
        public void EachStartingWeaponAttacksByItselfAndKills(int weapon)
        {
            StartRun(weapon: weapon);
            // The weapon index chosen also indexes its skill, which is the only learned one, at
            // Beginner.
            Assert.Equal(SkillLevelEnum.Beginner, ConstantData.OwnSkillLevels[weapon]);
            Assert.Equal(1, ConstantData.OwnSkillLevels.Count(l => l != SkillLevelEnum.NotLearned));
            Assert.True(Play(10, () => Data.GetKillCount() > 0));
        }

        [Fact]
        public void GemsAreCollectedAndTheLevelUpPickChangesAStatOrSkill()
        {
            StartRun();
            // The first level-up comes within 15 s. It takes the player to level 2 and stops time
            // with a timeScale of 0.
            Assert.True(Host.RunUntil(() => World.Menu == UIType.ItemSelection, 15));
            Assert.Equal(2, Data.GetCurrentLevel());
            Assert.Equal(0f, Time.timeScale);
            // Sums bonus levels and the numeric skill levels, so taking one card must raise the
            // total by exactly one.
            int owned = ConstantData.OwnBonusLevels.Sum() + ConstantData.OwnSkillLevels.Sum(l => (int)l);
            Host.Run(0.5f);
            Key(KeyCode.Z);
            Assert.Equal(owned + 1, ConstantData.OwnBonusLevels.Sum() + ConstantData.OwnSkillLevels.Sum(l => (int)l));
            Assert.Equal(UIType.GameplayHUD, World.Menu);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void AHealthPickHealsItsRaiseOnceAndALaterPickHealsNothing()
        {
            StartRun();
            Assert.True(Host.RunUntil(() => World.Menu == UIType.ItemSelection, 15));
            var manager = ItemDataManager.Instance;
            // Finds the first pool index with that bonus type; First throws if there is none.
            int Card(BonusTypeEnum type) => Enumerable.Range(0, manager.GetBonusPoolCount()).First(i => manager.GetBonusDetail(i).bonusType == type);
            // The health card is taken before the damage, so the later move-speed card must not
            // heal the 30 lost.
            manager.AddBonusToOwn(Card(BonusTypeEnum.Health));
            Player.GetComponent<PlayerStatusController>().ReceiveDirectDamage(30f);
            float hp = Data.GetCurrentHealth();
            manager.AddBonusToOwn(Card(BonusTypeEnum.MoveSpeed));
            Assert.Equal(hp, Data.GetCurrentHealth());
        }

        [Fact]
        public void ALevelUpRightAfterAPickClosesShowsItsCardsUntilOneIsTaken()
        {
            StartRun();
            Assert.True(Host.RunUntil(() => World.Menu == UIType.ItemSelection, 15));
            Host.Run(0.5f);
            Host.Press(KeyCode.Z);
            Assert.True(Host.RunUntil(() => World.Menu == UIType.GameplayHUD, 1));
            // Removes the stored experience, so the only pick that follows is the one forced by
            // OnLevelUp.
            Data.AddEXP(-100000f); // only the level-up below comes
            Player.GetComponent<PlayerStatusController>().OnLevelUp();
            Host.Run(1f);
            Assert.Equal(UIType.ItemSelection, World.Menu);
            Assert.True(Host.FindActive("RerollButton").Any()); // the screen's root is shown
            Assert.Equal(0f, Time.timeScale);
            Key(KeyCode.Z);
            Assert.Equal(UIType.GameplayHUD, World.Menu);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void ACombinedSkillJoinsTheLevelUpPickOnlyOnceEachSkillItNeedsIsAtUltimate()
        {
            StartRun();
            var manager = ItemDataManager.Instance;
            // Scans the pool of skills the player does not own for the given skill.
            bool Offered(SkillTypeEnum skill) => Enumerable.Range(0, manager.GetUnownSkillPoolCount())
                .Any(i => manager.GetSkillDetailFromPool(manager.CompareSkillIndex(false, i)).SkillTypeEnum == skill);
            // With WindCutter at Ultimate_A but GroundShake only Legendary, Tornado is not
            // offered, while the plain FireBall is.
            ConstantData.OwnSkillLevels[(int)SkillTypeEnum.WindCutter] = SkillLevelEnum.Ultimate_A;
            ConstantData.OwnSkillLevels[(int)SkillTypeEnum.GroundShake] = SkillLevelEnum.Legendary;
            Assert.True(Host.RunUntil(() => World.Menu == UIType.ItemSelection, 15));
            Assert.False(Offered(SkillTypeEnum.Tornado));
            Assert.True(Offered(SkillTypeEnum.FireBall));

            Host.Run(0.5f);
            Key(KeyCode.Z);
            // Once GroundShake reaches Ultimate_B, the next pick, waited for up to 60 s, offers
            // Tornado but not Flamethrower.
            ConstantData.OwnSkillLevels[(int)SkillTypeEnum.GroundShake] = SkillLevelEnum.Ultimate_B;
            Assert.True(Play(60, () => World.Menu == UIType.ItemSelection));
            Assert.True(Offered(SkillTypeEnum.Tornado));
            Assert.False(Offered(SkillTypeEnum.Flamethrower));
        }

        [Fact]
        public void ARerollDealsAgainOnlyWhileRerollsAreLeft()
        {
            StartRun();
            Assert.True(Host.RunUntil(() => World.Menu == UIType.ItemSelection, 15));
            // Allows one reroll. Right selects the reroll button and Z uses it, moving the count
            // from 1 to 0 and the used count up by one.
            ConstantData.RerollCount = 1;
            int used = ConstantData.UsedRerollCount;
            Host.Run(0.5f);
            Key(KeyCode.RightArrow);
            Key(KeyCode.Z);
            Assert.Equal(0, ConstantData.RerollCount);
            Assert.Equal(used + 1, ConstantData.UsedRerollCount);
            // With no rerolls left, Z on the button changes nothing and the pick stays open. Left
            // then Z takes a card.
            Key(KeyCode.Z);
            Assert.Equal(used + 1, ConstantData.UsedRerollCount);
            Assert.Equal(UIType.ItemSelection, World.Menu);
            Key(KeyCode.LeftArrow);
            Key(KeyCode.Z);
            Assert.Equal(UIType.GameplayHUD, World.Menu);
        }

        [Fact]
        public void TheMagnetGemPullsEveryGem()
        {
            StartRun();
            // Stops spawning and removes the enemies, so no other gems drop while the magnet gem
            // is tested.
            FactoryController.instance.ToggleIsNotSpawnEnemy();
            FactoryController.instance.ClearEnemy();
            // Gems at x = 3, 6 and 40; the far one checks that the magnet reaches beyond the near
            // area.
            foreach (var x in new[] { 3f, 6f, 40f })
            {
                var spot = new GameObject("Spot");
                spot.transform.position = new Vector3(x, -5f, 0f);
                ItemDropController.instance.DropExp(ExpSize.Small, spot);
            }
            Host.Run(0.5f);
            Assert.Equal(3, Active("ExpGem"));
            float exp = Data.GetCurrentEXP();
            // Repeats the drop, at most 60 times, until a magnet gem is active, rather than
            // counting on a single call.
            for (int i = 0; i < 60 && Active("MagnetGem") == 0; i++) ItemDropController.instance.DropMagnetGem(Player);
            Assert.True(Play(3, () => Active("ExpGem") == 0));
            Assert.Equal(0, Active("MagnetGem"));
            // The gems' experience either raised the current EXP or was used up by a level-up.
            Assert.True(Data.GetCurrentEXP() > exp || Data.GetCurrentLevel() > 1);
        }

        [Fact]
        public void MealsHeal()
        {
            StartRun();
            ConstantData.IsPlayerInvincible = true;
            // The hit takes health from 100 to 70. The small meal brings it to 80, and the large
            // one to 100.
            Hit(30f);
            Assert.True(ItemDropController.instance.SpawnMeal(MealSize.Small, 100f, Player));
            Assert.True(Host.RunUntil(() => Data.GetCurrentHealth() > 70f, 2));
            Assert.Equal(80f, Data.GetCurrentHealth());
            Assert.True(ItemDropController.instance.SpawnMeal(MealSize.Large, 100f, Player));
            Assert.True(Host.RunUntil(() => Data.GetCurrentHealth() > 80f, 2));
            Assert.Equal(100f, Data.GetCurrentHealth());
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AChestOpensAndItsRewardIsTakenOrDiscarded(bool take)
        {
            StartRun();
            ConstantData.IsPlayerInvincible = true;
            FactoryController.instance.ToggleIsNotSpawnEnemy();
            FactoryController.instance.ClearEnemy();
            ItemDropController.instance.SpawnChest();
            Assert.True(ItemDropController.instance.IsChestAvailable());
            // Filters "Chest" objects by their ChestController and puts the chest one unit right
            // of the player, within reach of Z.
            Host.FindActive("Chest").Single(g => g.GetComponent<ChestSystem.ChestController>() != null).transform.position = Player.transform.position + Vector3.right;
            Host.Run(0.2f);
            int owned = ConstantData.OwnBonusLevels.Sum() + ConstantData.OwnSkillLevels.Sum(l => (int)l);
            Host.Press(KeyCode.Z);
            Assert.True(World.RunUntilMenu(UIType.ChestOpenMenu, 2));
            Host.Run(1.5f);
            // Z takes the reward, and Escape discards it. Either way the chest is gone, time runs
            // again, and the owned total rises by one only when taken.
            Key(take ? KeyCode.Z : KeyCode.Escape);
            Host.Run(1.5f);
            Assert.Equal(UIType.GameplayHUD, World.Menu);
            Assert.False(ItemDropController.instance.IsChestAvailable());
            Assert.Equal(owned + (take ? 1 : 0), ConstantData.OwnBonusLevels.Sum() + ConstantData.OwnSkillLevels.Sum(l => (int)l));
            Assert.Equal(1f, Time.timeScale);
        }

        [Theory]
        [InlineData(InteractStructureType.Heal)]
        [InlineData(InteractStructureType.Exp)]
        [InlineData(InteractStructureType.StatBuff)]
        public void InteractStructuresHealGiveExpOrBuff(InteractStructureType type)
        {
            StartRun();
            ConstantData.IsPlayerInvincible = true;
            FactoryController.instance.ToggleIsNotSpawnEnemy();
            FactoryController.instance.ClearEnemy();
            Hit(30f);
            // A buff of +1 damage for 2 s, used only by the StatBuff case.
            var buff = new[] { new PlayerStatBuff { buffStat = new EntitySystem.PlayerMainStatStruct { damage = 1f }, duration = 2f } };
            // A snapshot of the existing structures lets the new one be found by exclusion.
            var before = Host.FindActive("Structure").ToList();
            // Built with the value 20, so after the 30-point hit a Heal structure takes health
            // from 70 to 90, while the other types leave it at 70.
            FactoryController.instance.SpawnNewStructure(new InteractStructureDetail(type, 20f, 1, buff));
            GameObject structure = Host.FindActive("Structure").Single(g => !before.Contains(g));
            Player.transform.position = structure.transform.position;
            Host.Run(0.2f);
            float exp = Data.GetCurrentEXP(), damage = Data.GetCurrentPlayerDamage();
            int level = Data.GetCurrentLevel();
            Key(KeyCode.Z);
            Assert.False(structure.activeSelf);
            // After use the structure hides, and four active structures must remain.
            Assert.Equal(4, Active("Structure"));
            Assert.Equal(type == InteractStructureType.Heal ? 90f : 70f, Data.GetCurrentHealth());
            Assert.Equal(type == InteractStructureType.Exp, Data.GetCurrentLevel() > level);
            Assert.Equal(type == InteractStructureType.StatBuff ? damage + 1f : damage, Data.GetCurrentPlayerDamage());
            // After 3 s the 2 s buff has ended, and damage is back at 1.
            Play(3);
            Assert.Equal(1f, Data.GetCurrentPlayerDamage());
        }

        [Theory]
        [InlineData(PlayerCharacterEnum.Adventurer, "BurstAdventurer")]
        [InlineData(PlayerCharacterEnum.Hunter, "BurstHunter")]
        [InlineData(PlayerCharacterEnum.Knight, "BurstKnight")]
        [InlineData(PlayerCharacterEnum.Mage, "MageBurstEffect")]
        [InlineData(PlayerCharacterEnum.Sage, "SageBurstEffect")]
        public void BurstChargesByKillsAndFiresForEachCharacter(PlayerCharacterEnum character, string effect)
        {
            // The character's enum value is also the number of Right presses on the character
            // screen.
            StartRun((int)character);
            Assert.Equal(character, ConstantData.CharacterEnum);
            // F with no kills must not fire a burst.
            Key(KeyCode.F);
            Assert.Equal(0, ConstantData.CurrentBurstCount);
            // 50 kills make the burst available, and one F press uses it, counting one burst and
            // clearing availability.
            for (int i = 0; i < 50; i++) Data.AddKillCount();
            Assert.True(Data.IsBurstAvailable());
            Host.Press(KeyCode.F);
            Host.Run(0.1f);
            Assert.Equal(1, ConstantData.CurrentBurstCount);
            Assert.False(Data.IsBurstAvailable());
            Assert.True(Active(effect) > 0);
            // Waits the burst duration plus 5 s for the effect to end. Afterwards invincibility is
            // off and the dodge rate is back to 0.
            Assert.True(Play(Globals.BurstDuration + 5f, () => Active(effect) == 0));
            Assert.True(ConstantData.CurrentBurstCount == 1 && !ConstantData.IsPlayerInvincible && ConstantData.PlayerDodgeRate == 0);
        }

        [Fact]
        public void PauseResumesAndQuitsTheRunToTheMenu()
        {
            StartRun();
            Key(KeyCode.Escape);
            Assert.Equal(UIType.PauseMenu, World.Menu);
            Assert.Equal(0f, Time.timeScale);
            // Z on the first pause row resumes, and time runs again.
            Key(KeyCode.Z);
            Assert.Equal(UIType.GameplayHUD, World.Menu);
            Assert.Equal(1f, Time.timeScale);
            Key(KeyCode.Escape);
            // The third pause row asks first; Z alone cancels back to the pause menu. Z, then Left
            // and Z, confirms leaving for the main menu, where the player object is gone and time
            // runs again.
            Key(KeyCode.DownArrow);
            Key(KeyCode.DownArrow);
            Key(KeyCode.Z);
            Key(KeyCode.Z);
            Assert.Equal(UIType.PauseMenu, World.Menu);
            Key(KeyCode.Z);
            Key(KeyCode.LeftArrow);
            Key(KeyCode.Z);
            Assert.True(World.RunUntilMenu(UIType.MainMenu, 3));
            Assert.Equal(GameState.MenuState, ConstantData.currentGameState);
            Assert.Null(Player);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void OptionsOpenedFromThePauseMenuCoverItAndGiveItsInputBack()
        {
            StartRun();
            Key(KeyCode.Escape);
            // The second pause row opens the options. They show "Return to pause menu" and hide
            // the pause menu's "Resume".
            Key(KeyCode.DownArrow);
            Key(KeyCode.Z);
            Assert.Equal(UIType.Option, World.Menu);
            Assert.Contains("Return to pause menu", UIHost.VisibleTexts());
            Assert.DoesNotContain("Resume", UIHost.VisibleTexts());
            Host.Run(1f);
            Key(KeyCode.Escape);
            Assert.Equal(UIType.PauseMenu, World.Menu);
            // Back on the pause menu, Up returns to Resume, so the pause menu keeps input after
            // the options close.
            Key(KeyCode.UpArrow);
            Key(KeyCode.Z);
            Assert.Equal(UIType.GameplayHUD, World.Menu);
            Assert.Equal(1f, Time.timeScale);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DeathShowsTheSummaryBanksTheRunAndASecondRunStartsClean(bool revive)
        {
            // The save starts with 5 wood; in the revive case it also holds one temporary Revive
            // bonus.
            StartRun(save: c =>
            {
                FBPP.SetInt(Globals.ResourceWoodSaveString, 5);
                if (revive) FBPP.SetInt(Globals.TemporaryStatSaveString + (int)TemporaryBonusType.Revive, 1);
            });
            ItemDropController.instance.SpawnMaterial(new[]
            {
                new ResourceDropAttribute { ResourceType = ResourceTypeEnum.Wood, DropChance = 100, Amount = 2 },
                new ResourceDropAttribute { ResourceType = ResourceTypeEnum.Iron, DropChance = 100, Amount = 0 }
            }, Player);
            // Waits until the dropped wood has been picked up, and the HUD must show the run's
            // wood count.
            Assert.True(Host.RunUntil(() => ConstantData.ResourceInGameWood >= 2 && ConstantData.ResourceInGameIron >= 1, 2));
            Assert.Equal(ConstantData.ResourceInGameWood.ToString(), HudText("woodCount"));
            DateTime deathTime = DateTime.UtcNow.AddSeconds(-1);
            Hit(1000f);
            // With the revive, health comes back above 0 within 4 s, so a second lethal hit is
            // needed to end the run.
            if (revive)
            {
                Assert.True(Play(4, () => Data.GetCurrentHealth() > 0f));
                Play(1);
                Hit(1000f);
            }
            Assert.True(Play(3, () => World.Menu == UIType.SummaryScreen));
            Assert.True(Host.RunUntil(() => ConstantData.currentGameState == GameState.GameOverState, 6));
            // The run's wood is banked onto the saved 5, both in memory and through FBPP. Every
            // temporary bonus is reset, and the save file was written after the death.
            int wood = ConstantData.ResourceInGameWood;
            Assert.Equal(5 + wood, ConstantData.ResourceAmountWood);
            Assert.All(ConstantData.TemporaryBonusLevel, level => Assert.Equal(0, level));
            Assert.Equal(5 + wood, FBPP.GetInt(Globals.ResourceWoodSaveString));
            Assert.True(File.GetLastWriteTimeUtc(World.SaveFile) >= deathTime);
            Host.Run(1);
            Key(KeyCode.Z);
            Assert.True(World.RunUntilMenu(UIType.MainMenu, 3));
            Host.Run(1);

            // A second run picks the second weapon (index 1) and must start clean: level 1, no
            // kills, full health, no run wood, only skill 1 learned and no bonus levels.
            SelectRun(0, 1, 0);
            Assert.Equal(1, Data.GetCurrentLevel());
            Assert.Equal(0, Data.GetKillCount());
            Assert.Equal(Data.GetCurrentMaxHealth(), Data.GetCurrentHealth());
            Assert.Equal(0, ConstantData.ResourceInGameWood);
            Assert.Equal(new[] { 1 }, ConstantData.OwnSkillLevels.Select((l, i) => (l, i)).Where(x => x.l != 0).Select(x => x.i));
            Assert.Equal(0, ConstantData.OwnBonusLevels.Sum());
        }
    }
}
