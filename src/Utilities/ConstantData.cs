/*
 * Holds static state shared across scenes: audio and display settings, saved progress, references
 * to the current player and scene objects, map and spawn sizes, resources, and counters for the
 * current run. Most progress arrays are sized from the member count of an enum, so each enum
 * value's integer is used as its index. No code here resets these values, so they keep their
 * contents for the lifetime of the application.
 */
using System;
using ItemSystem;
using MenuSystem;
using PlayerSystem;
using SkillSystem;
using UnityEngine;

namespace Utilities 
{ 
    public static class ConstantData
    {
        // Use For Connected Scene
        public static float BGMVolume;
        public static float SFXVolume;
        public static int SelectedWindowModeIndexForSave;
        public static int SelectedResolutionIndexForSave;
        
        //True or false for tutorials (Size of Tutorial Enum)
        public static bool[] IsShowTutorials = new bool[Enum.GetValues(typeof(TutorialEnum)).Length];
        
        //True or false for unlock bestiary entries (Size of Entity Enum)
        public static bool[] IsUnlockBestiaryEntries = new bool[Enum.GetValues(typeof(EnemyEntityEnum)).Length];
        
        // Levels Own by the player
        public static int[] OwnBonusLevels = new int[Enum.GetValues(typeof(BonusTypeEnum)).Length];
        
        // Permanent bonus level for building
        public static int[] PermanentBonusLevels = new int[Enum.GetValues(typeof(UpgradeTypeEnum)).Length];
        
        // Skill Own by the player
        public static SkillLevelEnum[] OwnSkillLevels = new SkillLevelEnum[Enum.GetValues(typeof(SkillTypeEnum)).Length];

        // Store the temporary player bonus level
        public static int[] TemporaryBonusLevel = new int[Enum.GetValues(typeof(TemporaryBonusType)).Length];

        // The level for the current random temporary bonus
        public static int[] CurrentRandomTemporaryBonus = new int[Enum.GetValues(typeof(TemporaryBonusType)).Length];

        // Store character unlock?
        public static bool[] UnlockedCharacter = new bool[Enum.GetValues(typeof(PlayerCharacterEnum)).Length];
        
        // Store character unlock first time
        public static bool[] IsUnlockCharacterFirstTime = new bool[Enum.GetValues(typeof(PlayerCharacterEnum)).Length];
        
        //Store weapon Unlock 
        public static bool[] UnlockedWeapon = new bool[Enum.GetValues(typeof(WeaponTypeEnum)).Length];
        
        // Store weapon unlock first time
        public static bool[] IsUnlockWeaponFirstTime = new bool[Enum.GetValues(typeof(PlayerCharacterEnum)).Length];

        // Store Corruption Level
        public static int[] CorruptionLevels = new int[Enum.GetValues(typeof(ItemSystem.CorruptionSystem.CorruptionTypeEnum)).Length];
        
        // Store Stage
        public static bool[] UnlockedStage = new bool[Enum.GetValues(typeof(MenuSystem.StageSelectionMenu.StageEnum)).Length];
        public static bool IsShowStageUnlocked = false;

        public static int[] BuildingLevel = new int[Enum.GetValues(typeof(MenuSystem.BuildingHub.BuildingTypeEnum)).Length];
        public static bool isRequireRefreshShop = true;

        // Store Unlocked Achievement
        public static bool[] UnlockedAchievements = new bool[Enum.GetValues(typeof(AchievementSystem.AchievementEnum)).Length];
        
        // Recommend Skill Level store
        public static SkillLevelEnum[] TrySkillLevels = new SkillLevelEnum[Enum.GetValues(typeof(SkillTypeEnum)).Length];
        
        //Store Finished Stage
        public static bool[] FinishedStage = new bool[3];
        
        // Store Finished Stage With Weapon
        public static bool[] FinishStageWithWeapon = new bool[Enum.GetValues(typeof(WeaponTypeEnum)).Length];

        /// <summary>
        /// Fields from here on refer to objects in the current scene. A Unity object kept in a
        /// static field outlives its scene, and once destroyed it compares equal to null.
        /// </summary>
        public static Platform CurrentPlatform;

        public static GameState currentGameState;
        
        public static GameObject player;
        public static CharacterState CurrentPlayerState;
        
        public static SpriteRenderer playerCheckPosition;
        
        public static float visionRadius;
        public static GameObject playerAngleRefGameObject;

        public static Transform entityHolder;
        
        /// <summary>
        /// Combat flags and the dodge rate, shared by any code that reads them during a run.
        /// </summary>
        public static bool IsPlayerCannotTakeDamage = false;
        public static bool IsPlayerInvincible = false;
        public static float PlayerDodgeRate = 0f;
        
        /// <summary>
        /// Grid size of the map, counted in tiles.
        /// </summary>
        public static int tileRow;
        public static int tileColumn;

        public static float spawnRadius;
        public static float maxSpawnRadius;

        public static float cameraBoundXPerRow;
        public static float cameraBoundYPerColumn;
        public static float mapSizeX;
        public static float mapSizeY;

        public static SkillTypeEnum StartWeapon;

        public static int CorruptionTotalLevel = 0;
        
        public static int currentBuildingIndex;
        
        public static int RerollCount = 0;
        public static PlayerCharacterEnum CharacterEnum;
        public static int StageIndex;
        
        /// <summary>
        /// Two separate sets of wood, iron and gold counters.
        /// </summary>
        public static int ResourceAmountWood;
        public static int ResourceAmountIron;
        public static int ResourceAmountGold;
        
        public static int ResourceInGameWood;
        public static int ResourceInGameIron;
        public static int ResourceInGameGold;
        
        /// <summary>
        /// Integer counters that start at zero.
        /// </summary>
        public static int secondTimer = 0;
        public static int checkSpawnTimer = 0;

        public static bool IsBossAlive;
        public static bool IsStopEnemyMove;

        // Statistic in Game
        public static int KillBossCount;
        public static int EnemiesKillCount;

        public static float CurrentStandingStillDuration;
        public static int CurrentBurstCount;
        
        public static int OpenChestCount;
        public static int HealingCount;
        public static int UsedRerollCount;
    }
}
