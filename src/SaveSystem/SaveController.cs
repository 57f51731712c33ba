/*
 * Stores the game's progress, unlocks, resources, settings and statistics, held in the static
 * ConstantData fields, as key/value pairs, and loads them back. InitializedFileBasedPlayerPref
 * must run before Save or Load. It creates the save folders, builds the path in
 * _currentRootSavePath and _currentAddSavePath, and passes it to FBPP.Start. Save and Load go
 * through FBPP, while the PlayerPrefs pair writes and reads the same keys through Unity's
 * PlayerPrefs. Each array element is stored under its Globals key string with the index appended,
 * and booleans are stored as 1 or 0. The reset methods change ConstantData in memory only.
 */
using UnityEngine;
using Utilities;
 using MenuSystem;
 using AudioSystem;
 using System;
 using System.Linq;
 using System.IO;

namespace SaveSystem
{
    public class SaveController : MonoBehaviour
    {
        /// <summary>
        /// Single shared instance, set by the first controller to run Awake; other code reaches the
        /// controller through it.
        /// </summary>
        public static SaveController Instance;
        /// <summary>
        /// Folder that contains the save tree, set by CreateSaveFolder; for a standalone build it
        /// ends with a slash because only the data folder name is stripped.
        /// </summary>
        private string _currentRootSavePath;
        /// <summary>
        /// Save sub-path relative to _currentRootSavePath: SaveFolder after CreateSaveFolder, and
        /// SaveFolder/0 after CreateSubSaveFolder.
        /// </summary>
        private string _currentAddSavePath;

        void Awake()
        {
            // A second controller, for example one placed in a later scene, destroys its own
            // component and returns, so Instance keeps pointing at the first one.
            if (Instance != null && Instance != this)
            {
                DestroyImmediate(this);
                return;
            }
            Instance = this;
            // Keeps the controller alive across scene loads so Instance stays valid.
            DontDestroyOnLoad(this);
        }

        /// <summary>
        /// Order matters: CreateSaveFolder sets both path fields, CreateSubSaveFolder extends
        /// _currentAddSavePath, and ConfigFBPP reads the result. Calling this again still gives the
        /// same path, because CreateSaveFolder resets _currentAddSavePath to SaveFolder before the
        /// sub-folder is appended.
        /// </summary>
        public void InitializedFileBasedPlayerPref()
        {
            CreateSaveFolder();
            CreateSubSaveFolder();
            ConfigFBPP();
        }

        private void CreateSaveFolder()
        {
            // Strips the data folder name from dataPath to get the folder beside it. For example,
            // /Games/Game/Game_Data becomes /Games/Game/, and the save folder becomes
            // /Games/Game/SaveFolder.
            string savePath = Application.dataPath;
            savePath = savePath.Replace(Application.productName + "_Data", "");
            _currentRootSavePath = savePath;
            _currentAddSavePath = "SaveFolder";
            savePath += _currentAddSavePath;
            Debug.LogError(savePath + " " + Application.dataPath + " " +  Application.persistentDataPath);
            if (!Directory.Exists(savePath))
            {
                Directory.CreateDirectory(savePath);
            }
        }

        private void CreateSubSaveFolder()
        {
            string savePath = _currentRootSavePath;
            // Fixed slot name, so the save file always lives under SaveFolder/0.
            string pathName = "0";
            // Changes the field rather than a local, so this must run once after each
            // CreateSaveFolder; a second call without it would give SaveFolder/0/0.
            _currentAddSavePath = _currentAddSavePath + "/" + pathName;
            savePath += _currentAddSavePath;
            if (!Directory.Exists(savePath))
            {
                Directory.CreateDirectory(savePath);
            }
        }


        private void ConfigFBPP()
        {
            FBPPConfig FBPPConfig = new FBPPConfig();

            FBPPConfig.SaveFileName = "saveFile.txt";
            // AutoSaveData is off, so values set through FBPP reach the file only when FBPP.Save
            // is called at the end of SetPlayerPrefPC; ScrambleSaveData scrambles the file
            // contents using EncryptionSecret.
            FBPPConfig.AutoSaveData = false;
            FBPPConfig.ScrambleSaveData = true;
            FBPPConfig.EncryptionSecret = "encryption-secret-default";

            // Example: root /Games/Game/ plus SaveFolder/0 plus a slash gives
            // /Games/Game/SaveFolder/0/, and saveFile.txt is written inside it.
            FBPPConfig.SaveFilePath = _currentRootSavePath + _currentAddSavePath + "/";

            FBPP.Start(FBPPConfig);
        }

        /// <summary>
        /// Writes the same keys as SetPlayerPrefPC, but through Unity's PlayerPrefs, and makes no
        /// PlayerPrefs.Save call of its own.
        /// </summary>
        void SetPlayerPref()
        {
            // Starts at 1, so tutorial entry 0 is not written; GetPlayerPref reads it back with
            // default 0, which gives false.
            for (int i = 1; i < ConstantData.IsShowTutorials.Length; i++)
            {
                PlayerPrefs.SetInt(Globals.IsShowTutorialSaveString + i.ToString(), ConstantData.IsShowTutorials[i] ? 1 : 0);
            }
            for (int i = 0; i < ConstantData.IsUnlockBestiaryEntries.Length; i++)
            {
                PlayerPrefs.SetInt(Globals.IsUnlockBestiaryEntrySaveString + i.ToString(), ConstantData.IsUnlockBestiaryEntries[i] ? 1 : 0);
            }
            for (int i = 0; i < ConstantData.UnlockedCharacter.Length; ++i)
            {
                PlayerPrefs.SetInt(Globals.UnlockedCharacterSaveString + i.ToString(), ConstantData.UnlockedCharacter[i] ? 1 : 0);
            }
            for (int i = 0; i < ConstantData.UnlockedWeapon.Length; ++i)
            {
                PlayerPrefs.SetInt(Globals.UnlockedWeaponSaveString + i.ToString(), ConstantData.UnlockedWeapon[i] ? 1 : 0);
            }
            for (int i = 0; i < ConstantData.UnlockedStage.Length; ++i)
            {
                PlayerPrefs.SetInt(Globals.UnlockedStageSaveString + i.ToString(), ConstantData.UnlockedStage[i] ? 1 : 0);
            }
            for (int i = 0; i < ConstantData.BuildingLevel.Length; i++)
            {
                PlayerPrefs.SetInt(Globals.BuildingLevelSaveString + i.ToString(), ConstantData.BuildingLevel[i]);
            }
            for (int i = 0; i < ConstantData.TemporaryBonusLevel.Length; i++)
            {
                PlayerPrefs.SetInt(Globals.TemporaryStatSaveString + i.ToString(), ConstantData.TemporaryBonusLevel[i]);
                // Uses the same index into CurrentRandomTemporaryBonus, so that array must be at
                // least as long as TemporaryBonusLevel, or this throws IndexOutOfRangeException.
                PlayerPrefs.SetInt(Globals.CurrentRandomTemporaryStatSaveString + i.ToString(), ConstantData.CurrentRandomTemporaryBonus[i]);
            }
            PlayerPrefs.SetInt(Globals.IsRequireRandomTemporaryStatSaveString, ConstantData.isRequireRefreshShop ? 1 : 0);
            for (int i = 0; i < ConstantData.PermanentBonusLevels.Length; i++)
            {
                PlayerPrefs.SetInt(Globals.PermanentUpgradeSaveString + i.ToString(), ConstantData.PermanentBonusLevels[i]);
            }
            for (int i = 0; i < ConstantData.CorruptionLevels.Length; i++)
            {
                PlayerPrefs.SetInt(Globals.CorruptionLevelSaveString + i.ToString(), ConstantData.CorruptionLevels[i]);
            }
            PlayerPrefs.SetInt(Globals.ResourceWoodSaveString, ConstantData.ResourceAmountWood);
            PlayerPrefs.SetInt(Globals.ResourceIronSaveString, ConstantData.ResourceAmountIron);
            PlayerPrefs.SetInt(Globals.ResourceGoldSaveString, ConstantData.ResourceAmountGold);
            PlayerPrefs.SetInt(Globals.WindowsModeSaveString, ConstantData.SelectedWindowModeIndexForSave);
            PlayerPrefs.SetInt(Globals.ResolutionSaveString, ConstantData.SelectedResolutionIndexForSave);
            // Volumes come from UIController rather than from ConstantData.BGMVolume and
            // SFXVolume, so UIController.instance must exist when saving.
            PlayerPrefs.SetFloat(Globals.BGMVolumeSaveString, UIController.instance.GetBGMVolume());
            PlayerPrefs.SetFloat(Globals.SFXVolumeSaveString, UIController.instance.GetSFXVolume());

            PlayerPrefs.SetInt(Globals.EnemiesKillCountSaveString, ConstantData.EnemiesKillCount);
            PlayerPrefs.SetInt(Globals.CurrentBurstCountSaveString, ConstantData.CurrentBurstCount);
            PlayerPrefs.SetInt(Globals.UsedRerollCountSaveString, ConstantData.UsedRerollCount);
            PlayerPrefs.SetInt(Globals.OpenChestCountSaveString, ConstantData.OpenChestCount);
            for (int i = 0; i < ConstantData.FinishedStage.Length; i++)
            {
                PlayerPrefs.SetInt(Globals.FinishedStageSaveString + i.ToString(), ConstantData.FinishedStage[i] ? 1 : 0);
            }
            for (int i = 0; i < ConstantData.TrySkillLevels.Length; i++)
            {
                // The skill level enum is stored as its integer value; the loaders cast it back.
                PlayerPrefs.SetInt(Globals.TrySkillLevelsSaveString + i.ToString(), (int)ConstantData.TrySkillLevels[i]);
            }
            for (int i = 0; i < ConstantData.FinishStageWithWeapon.Length; i++)
            {
                PlayerPrefs.SetInt(Globals.FinishStageWithWeaponSaveString + i.ToString(), ConstantData.FinishStageWithWeapon[i] ? 1 : 0);
            }
            for (int i = 0; i < ConstantData.UnlockedAchievements.Length; i++)
            {
                PlayerPrefs.SetInt(Globals.UnlockedAchievementsSaveString + i.ToString(), ConstantData.UnlockedAchievements[i] ? 1 : 0);
            }
        }

        /// <summary>
        /// Writes every stored ConstantData value into FBPP and then flushes once with FBPP.Save.
        /// Keys are the Globals prefix plus the index; for example, weapon 3 uses
        /// UnlockedWeaponSaveString followed by 3. Any key added here needs a matching read in
        /// GetPlayerPrefPC, or it is saved but never restored.
        /// </summary>
        void SetPlayerPrefPC()
        {
            // Starts at 1 like SetPlayerPref, so tutorial entry 0 is not written and loads as
            // false.
            for (int i = 1; i < ConstantData.IsShowTutorials.Length; i++)
            {
                FBPP.SetInt(Globals.IsShowTutorialSaveString + i.ToString(), ConstantData.IsShowTutorials[i] ? 1 : 0);
            }
            for (int i = 0; i < ConstantData.IsUnlockBestiaryEntries.Length; i++)
            {
                FBPP.SetInt(Globals.IsUnlockBestiaryEntrySaveString + i.ToString(), ConstantData.IsUnlockBestiaryEntries[i] ? 1 : 0);
            }
            for (int i = 0; i < ConstantData.UnlockedCharacter.Length; ++i)
            {
                FBPP.SetInt(Globals.UnlockedCharacterSaveString + i.ToString(), ConstantData.UnlockedCharacter[i] ? 1 : 0);
            }
            for (int i = 0; i < ConstantData.UnlockedWeapon.Length; ++i)
            {
                FBPP.SetInt(Globals.UnlockedWeaponSaveString + i.ToString(), ConstantData.UnlockedWeapon[i] ? 1 : 0);
            }
            for (int i = 0; i < ConstantData.UnlockedStage.Length; ++i)
            {
                FBPP.SetInt(Globals.UnlockedStageSaveString + i.ToString(), ConstantData.UnlockedStage[i] ? 1 : 0);
            }
            for (int i = 0; i < ConstantData.BuildingLevel.Length; i++)
            {
                FBPP.SetInt(Globals.BuildingLevelSaveString + i.ToString(), ConstantData.BuildingLevel[i]);
            }
            for (int i = 0; i < ConstantData.TemporaryBonusLevel.Length; i++)
            {
                FBPP.SetInt(Globals.TemporaryStatSaveString + i.ToString(), ConstantData.TemporaryBonusLevel[i]);
                // Same shared index into CurrentRandomTemporaryBonus as in SetPlayerPref, so its
                // length must cover TemporaryBonusLevel's.
                FBPP.SetInt(Globals.CurrentRandomTemporaryStatSaveString + i.ToString(), ConstantData.CurrentRandomTemporaryBonus[i]);
            }
            // Saved as 1 or 0; both loaders default this flag to 1 when the key is missing.
            FBPP.SetInt(Globals.IsRequireRandomTemporaryStatSaveString, ConstantData.isRequireRefreshShop ? 1 : 0);
            for (int i = 0; i < ConstantData.PermanentBonusLevels.Length; i++)
            {
                FBPP.SetInt(Globals.PermanentUpgradeSaveString + i.ToString(), ConstantData.PermanentBonusLevels[i]);
            }
            for (int i = 0; i < ConstantData.CorruptionLevels.Length; i++)
            {
                FBPP.SetInt(Globals.CorruptionLevelSaveString + i.ToString(), ConstantData.CorruptionLevels[i]);
            }
            FBPP.SetInt(Globals.ResourceWoodSaveString, ConstantData.ResourceAmountWood);
            FBPP.SetInt(Globals.ResourceIronSaveString, ConstantData.ResourceAmountIron);
            FBPP.SetInt(Globals.ResourceGoldSaveString, ConstantData.ResourceAmountGold);
            FBPP.SetInt(Globals.WindowsModeSaveString, ConstantData.SelectedWindowModeIndexForSave);
            FBPP.SetInt(Globals.ResolutionSaveString, ConstantData.SelectedResolutionIndexForSave);
            // Requires UIController.instance, because the volume is taken from the UI and not from
            // ConstantData.
            FBPP.SetFloat(Globals.BGMVolumeSaveString, UIController.instance.GetBGMVolume());
            FBPP.SetFloat(Globals.SFXVolumeSaveString, UIController.instance.GetSFXVolume());

            FBPP.SetInt(Globals.EnemiesKillCountSaveString, ConstantData.EnemiesKillCount);
            FBPP.SetInt(Globals.CurrentBurstCountSaveString, ConstantData.CurrentBurstCount);
            FBPP.SetInt(Globals.UsedRerollCountSaveString, ConstantData.UsedRerollCount);
            FBPP.SetInt(Globals.OpenChestCountSaveString, ConstantData.OpenChestCount);
            for (int i = 0; i < ConstantData.FinishedStage.Length; i++)
            {
                FBPP.SetInt(Globals.FinishedStageSaveString + i.ToString(), ConstantData.FinishedStage[i] ? 1 : 0);
            }
            for (int i = 0; i < ConstantData.TrySkillLevels.Length; i++)
            {
                FBPP.SetInt(Globals.TrySkillLevelsSaveString + i.ToString(), (int)ConstantData.TrySkillLevels[i]);
            }
            for (int i = 0; i < ConstantData.FinishStageWithWeapon.Length; i++)
            {
                FBPP.SetInt(Globals.FinishStageWithWeaponSaveString + i.ToString(), ConstantData.FinishStageWithWeapon[i] ? 1 : 0);
            }
            for (int i = 0; i < ConstantData.UnlockedAchievements.Length; i++)
            {
                FBPP.SetInt(Globals.UnlockedAchievementsSaveString + i.ToString(), ConstantData.UnlockedAchievements[i] ? 1 : 0);
            }

            // Save FBPP
            FBPP.Save();
        }

        /// <summary>
        /// Reads the keys written by SetPlayerPref back into ConstantData, and a missing key yields
        /// the given default, mostly 0 or false. Loop bounds come from the current ConstantData
        /// arrays, so indices added since the last save read as defaults, and stored indices beyond
        /// the current length are ignored.
        /// </summary>
        void GetPlayerPref()
        {
            for (int i = 0; i < ConstantData.IsShowTutorials.Length; i++)
            {
                ConstantData.IsShowTutorials[i] = PlayerPrefs.GetInt(Globals.IsShowTutorialSaveString + i.ToString(), 0) != 0;
            }
            for (int i = 0; i < ConstantData.IsUnlockBestiaryEntries.Length; i++)
            {
                ConstantData.IsUnlockBestiaryEntries[i] = PlayerPrefs.GetInt(Globals.IsUnlockBestiaryEntrySaveString + i.ToString(), 0) != 0;
            }
            ConstantData.ResourceAmountWood = PlayerPrefs.GetInt(Globals.ResourceWoodSaveString, 0);
            ConstantData.ResourceAmountIron = PlayerPrefs.GetInt(Globals.ResourceIronSaveString, 0);
            ConstantData.ResourceAmountGold = PlayerPrefs.GetInt(Globals.ResourceGoldSaveString, 0);
            ConstantData.SelectedWindowModeIndexForSave = PlayerPrefs.GetInt(Globals.WindowsModeSaveString, 0);
            ConstantData.SelectedResolutionIndexForSave = PlayerPrefs.GetInt(Globals.ResolutionSaveString, 0);
            // Each volume is read twice: once to apply it to AudioController and once to keep
            // ConstantData in step. A missing key gives Globals.DefaultVolume for both.
            AudioController.Instance.SetBgmVolume(PlayerPrefs.GetFloat(Globals.BGMVolumeSaveString, Globals.DefaultVolume));
            ConstantData.BGMVolume = PlayerPrefs.GetFloat(Globals.BGMVolumeSaveString, Globals.DefaultVolume);
            AudioController.Instance.SetSfxVolume(PlayerPrefs.GetFloat(Globals.SFXVolumeSaveString, Globals.DefaultVolume));
            ConstantData.SFXVolume = PlayerPrefs.GetFloat(Globals.SFXVolumeSaveString, Globals.DefaultVolume);

            for (int i = 0; i < ConstantData.UnlockedCharacter.Length; ++i)
            {
                ConstantData.UnlockedCharacter[i] = PlayerPrefs.GetInt(Globals.UnlockedCharacterSaveString + i.ToString(), 0) != 0;
            }
            for (int i = 0; i < ConstantData.UnlockedWeapon.Length; ++i)
            {
                ConstantData.UnlockedWeapon[i] = PlayerPrefs.GetInt(Globals.UnlockedWeaponSaveString + i.ToString(), 0) != 0;
            }
            for (int i = 0; i < ConstantData.UnlockedStage.Length; ++i)
            {
                ConstantData.UnlockedStage[i] = PlayerPrefs.GetInt(Globals.UnlockedStageSaveString + i.ToString(), 0) != 0;
            }
            for (int i = 0; i < ConstantData.BuildingLevel.Length; i++)
            {
                ConstantData.BuildingLevel[i] = PlayerPrefs.GetInt(Globals.BuildingLevelSaveString + i.ToString(), 0);
            }
            for (int i = 0; i < ConstantData.TemporaryBonusLevel.Length; i++)
            {
                ConstantData.TemporaryBonusLevel[i] = PlayerPrefs.GetInt(Globals.TemporaryStatSaveString + i.ToString(), 0);
                ConstantData.CurrentRandomTemporaryBonus[i] = PlayerPrefs.GetInt(Globals.CurrentRandomTemporaryStatSaveString + i.ToString(), 0);
            }
            // Default 1 means a save without this key asks for a shop refresh, the same state
            // ResetAllGameplayData sets.
            ConstantData.isRequireRefreshShop = PlayerPrefs.GetInt(Globals.IsRequireRandomTemporaryStatSaveString, 1) != 0;
            for (int i = 0; i < ConstantData.PermanentBonusLevels.Length; i++)
            {
                ConstantData.PermanentBonusLevels[i] = PlayerPrefs.GetInt(Globals.PermanentUpgradeSaveString + i.ToString(), 0);
            }
            for (int i = 0; i < ConstantData.CorruptionLevels.Length; i++)
            {
                ConstantData.CorruptionLevels[i] = PlayerPrefs.GetInt(Globals.CorruptionLevelSaveString + i.ToString(), 0);
                // Accumulates the loaded levels onto CorruptionTotalLevel's current value; for
                // example, levels 2, 0 and 3 add 5. The total is not zeroed in this method.
                ConstantData.CorruptionTotalLevel += ConstantData.CorruptionLevels[i];
            }
            // Runs after the unlock arrays are loaded, so the default indices end up true even if
            // they were stored as 0; moving it before the loops would let saved zeros overwrite
            // them. Each default index must lie inside its array.
            foreach (var index in Globals.UnlockedCharacterIndexByDefault)
            {
                ConstantData.UnlockedCharacter[index] = true;
            }
            foreach (var index in Globals.UnlockedWeaponIndexByDefault)
            {
                ConstantData.UnlockedWeapon[index] = true;
            }
            foreach (var index in Globals.UnlockedStageIndexByDefault)
            {
                ConstantData.UnlockedStage[index] = true;
            }

            ConstantData.EnemiesKillCount = PlayerPrefs.GetInt(Globals.EnemiesKillCountSaveString, 0);
            ConstantData.CurrentBurstCount = PlayerPrefs.GetInt(Globals.CurrentBurstCountSaveString, 0);
            ConstantData.UsedRerollCount = PlayerPrefs.GetInt(Globals.UsedRerollCountSaveString, 0);
            ConstantData.OpenChestCount = PlayerPrefs.GetInt(Globals.OpenChestCountSaveString, 0);
            for (int i = 0; i < ConstantData.FinishedStage.Length; i++)
            {
                ConstantData.FinishedStage[i] = PlayerPrefs.GetInt(Globals.FinishedStageSaveString + i.ToString(), 0) != 0;
            }
            for (int i = 0; i < ConstantData.TrySkillLevels.Length; i++)
            {
                // Casts the stored integer back to SkillSystem.SkillLevelEnum; a missing key gives
                // the enum value 0.
                ConstantData.TrySkillLevels[i] = (SkillSystem.SkillLevelEnum)PlayerPrefs.GetInt(Globals.TrySkillLevelsSaveString + i.ToString(), 0);
            }
            for (int i = 0; i < ConstantData.FinishStageWithWeapon.Length; i++)
            {
                ConstantData.FinishStageWithWeapon[i] = PlayerPrefs.GetInt(Globals.FinishStageWithWeaponSaveString + i.ToString(), 0) != 0;
            }
            for (int i = 0; i < ConstantData.UnlockedAchievements.Length; i++)
            {
                ConstantData.UnlockedAchievements[i] = PlayerPrefs.GetInt(Globals.UnlockedAchievementsSaveString + i.ToString(), 0) != 0;
            }
        }

        /// <summary>
        /// The reader Load uses. It reads the same keys with the same defaults as GetPlayerPref,
        /// but from FBPP, so it needs FBPP.Start to have been called through
        /// InitializedFileBasedPlayerPref.
        /// </summary>
        void GetPlayerPrefPC()
        {
            for (int i = 0; i < ConstantData.IsShowTutorials.Length; i++)
            {
                ConstantData.IsShowTutorials[i] = FBPP.GetInt(Globals.IsShowTutorialSaveString + i.ToString(), 0) != 0;
            }
            for (int i = 0; i < ConstantData.IsUnlockBestiaryEntries.Length; i++)
            {
                ConstantData.IsUnlockBestiaryEntries[i] = FBPP.GetInt(Globals.IsUnlockBestiaryEntrySaveString + i.ToString(), 0) != 0;
            }
            ConstantData.ResourceAmountWood = FBPP.GetInt(Globals.ResourceWoodSaveString, 0);
            ConstantData.ResourceAmountIron = FBPP.GetInt(Globals.ResourceIronSaveString, 0);
            ConstantData.ResourceAmountGold = FBPP.GetInt(Globals.ResourceGoldSaveString, 0);
            ConstantData.SelectedWindowModeIndexForSave = FBPP.GetInt(Globals.WindowsModeSaveString, 0);
            ConstantData.SelectedResolutionIndexForSave = FBPP.GetInt(Globals.ResolutionSaveString, 0);
            AudioController.Instance.SetBgmVolume(FBPP.GetFloat(Globals.BGMVolumeSaveString, Globals.DefaultVolume));
            ConstantData.BGMVolume = FBPP.GetFloat(Globals.BGMVolumeSaveString, Globals.DefaultVolume);
            AudioController.Instance.SetSfxVolume(FBPP.GetFloat(Globals.SFXVolumeSaveString, Globals.DefaultVolume));
            ConstantData.SFXVolume = FBPP.GetFloat(Globals.SFXVolumeSaveString, Globals.DefaultVolume);

            for (int i = 0; i < ConstantData.UnlockedCharacter.Length; ++i)
            {
                ConstantData.UnlockedCharacter[i] = FBPP.GetInt(Globals.UnlockedCharacterSaveString + i.ToString(), 0) != 0;
            }
            for (int i = 0; i < ConstantData.UnlockedWeapon.Length; ++i)
            {
                ConstantData.UnlockedWeapon[i] = FBPP.GetInt(Globals.UnlockedWeaponSaveString + i.ToString(), 0) != 0;
            }
            for (int i = 0; i < ConstantData.UnlockedStage.Length; ++i)
            {
                ConstantData.UnlockedStage[i] = FBPP.GetInt(Globals.UnlockedStageSaveString + i.ToString(), 0) != 0;
            }
            for (int i = 0; i < ConstantData.BuildingLevel.Length; i++)
            {
                ConstantData.BuildingLevel[i] = FBPP.GetInt(Globals.BuildingLevelSaveString + i.ToString(), 0);
            }
            for (int i = 0; i < ConstantData.TemporaryBonusLevel.Length; i++)
            {
                ConstantData.TemporaryBonusLevel[i] = FBPP.GetInt(Globals.TemporaryStatSaveString + i.ToString(), 0);
                ConstantData.CurrentRandomTemporaryBonus[i] = FBPP.GetInt(Globals.CurrentRandomTemporaryStatSaveString + i.ToString(), 0);
            }
            // Missing key defaults to 1, so a fresh save starts with a shop refresh pending.
            ConstantData.isRequireRefreshShop = FBPP.GetInt(Globals.IsRequireRandomTemporaryStatSaveString, 1) != 0;
            for (int i = 0; i < ConstantData.PermanentBonusLevels.Length; i++)
            {
                ConstantData.PermanentBonusLevels[i] = FBPP.GetInt(Globals.PermanentUpgradeSaveString + i.ToString(), 0);
            }
            for (int i = 0; i < ConstantData.CorruptionLevels.Length; i++)
            {
                ConstantData.CorruptionLevels[i] = FBPP.GetInt(Globals.CorruptionLevelSaveString + i.ToString(), 0);
                // As in GetPlayerPref, the levels are added onto CorruptionTotalLevel's existing
                // value.
                ConstantData.CorruptionTotalLevel += ConstantData.CorruptionLevels[i];
            }
            // Applied after the unlock arrays are loaded, so the default unlocks override any
            // stored zeros.
            foreach (var index in Globals.UnlockedCharacterIndexByDefault)
            {
                ConstantData.UnlockedCharacter[index] = true;
            }
            foreach (var index in Globals.UnlockedWeaponIndexByDefault)
            {
                ConstantData.UnlockedWeapon[index] = true;
            }
            foreach (var index in Globals.UnlockedStageIndexByDefault)
            {
                ConstantData.UnlockedStage[index] = true;
            }

            ConstantData.EnemiesKillCount = FBPP.GetInt(Globals.EnemiesKillCountSaveString, 0);
            ConstantData.CurrentBurstCount = FBPP.GetInt(Globals.CurrentBurstCountSaveString, 0);
            ConstantData.UsedRerollCount = FBPP.GetInt(Globals.UsedRerollCountSaveString, 0);
            ConstantData.OpenChestCount = FBPP.GetInt(Globals.OpenChestCountSaveString, 0);
            for (int i = 0; i < ConstantData.FinishedStage.Length; i++)
            {
                ConstantData.FinishedStage[i] = FBPP.GetInt(Globals.FinishedStageSaveString + i.ToString(), 0) != 0;
            }
            for (int i = 0; i < ConstantData.TrySkillLevels.Length; i++)
            {
                // The integer is cast back to the enum, with the enum value 0 when the key is
                // missing.
                ConstantData.TrySkillLevels[i] = (SkillSystem.SkillLevelEnum)FBPP.GetInt(Globals.TrySkillLevelsSaveString + i.ToString(), 0);
            }
            for (int i = 0; i < ConstantData.FinishStageWithWeapon.Length; i++)
            {
                ConstantData.FinishStageWithWeapon[i] = FBPP.GetInt(Globals.FinishStageWithWeaponSaveString + i.ToString(), 0) != 0;
            }
            for (int i = 0; i < ConstantData.UnlockedAchievements.Length; i++)
            {
                ConstantData.UnlockedAchievements[i] = FBPP.GetInt(Globals.UnlockedAchievementsSaveString + i.ToString(), 0) != 0;
            }
        }

        /// <summary>
        /// Shows the save icon first, then writes everything through FBPP.
        /// InitializedFileBasedPlayerPref must have run, so that FBPP has its file path.
        /// </summary>
        public void Save()
        {
            UIController.instance.ShowSaveDisplay();
            SetPlayerPrefPC();
        }

        /// <summary>
        /// Fills ConstantData from FBPP and applies the stored volumes through AudioController, so
        /// AudioController.Instance must exist.
        /// </summary>
        public void Load()
        {
            GetPlayerPrefPC();
        }

        void DeleteCreateSaveDataNintendoSwitch()
        {
        }

        void CreateDefaultSaveDataNintendoSwitch()
        {
        }

        void NintendoLoadSave()
        {
        }

        /// <summary>
        /// Resets gameplay data plus the window mode index, resolution index and volumes in memory;
        /// nothing reaches disk until Save is called.
        /// </summary>
        void ResetAllData()
        {
            ResetAllGameplayData();
            ConstantData.SelectedWindowModeIndexForSave = 0;
            ConstantData.SelectedResolutionIndexForSave = 0;
            AudioController.Instance.SetBgmVolume(Globals.DefaultVolume);
            AudioController.Instance.SetSfxVolume(Globals.DefaultVolume);
        }

        /// <summary>
        /// Returns progress to a new-game state in memory. Unlock arrays keep only the Globals
        /// default indices, and levels, bonuses, resources and tutorial flags go to zero or false.
        /// The shop is flagged for refresh. Kill, burst, reroll and chest counts, finished stages,
        /// skill levels and achievements are left as they are.
        /// </summary>
        public void ResetAllGameplayData()
        {
            Array.Clear(ConstantData.IsUnlockBestiaryEntries, 0, ConstantData.IsUnlockBestiaryEntries.Length);

            for (int i = 0; i < ConstantData.UnlockedCharacter.Length; ++i)
            {
                // Contains comes from LINQ over the default index list; for example, a default
                // list of 0 and 2 leaves characters 0 and 2 unlocked and the rest locked.
                ConstantData.UnlockedCharacter[i] = Globals.UnlockedCharacterIndexByDefault.Contains(i);
            }
            for (int i = 0; i < ConstantData.UnlockedWeapon.Length; ++i)
            {
                ConstantData.UnlockedWeapon[i] = Globals.UnlockedWeaponIndexByDefault.Contains(i);
            }
            for (int i = 0; i < ConstantData.UnlockedStage.Length; ++i)
            {
                ConstantData.UnlockedStage[i] = Globals.UnlockedStageIndexByDefault.Contains(i);
            }

            Array.Clear(ConstantData.BuildingLevel, 0, ConstantData.BuildingLevel.Length);
            Array.Clear(ConstantData.TemporaryBonusLevel, 0, ConstantData.TemporaryBonusLevel.Length);
            Array.Clear(ConstantData.CurrentRandomTemporaryBonus, 0, ConstantData.CurrentRandomTemporaryBonus.Length);
            // True matches the default of 1 the loaders use for a missing key.
            ConstantData.isRequireRefreshShop = true;
            Array.Clear(ConstantData.PermanentBonusLevels, 0, ConstantData.PermanentBonusLevels.Length);
            Array.Clear(ConstantData.CorruptionLevels, 0, ConstantData.CorruptionLevels.Length);

            // Clears every tutorial flag, including entry 0, which the save loops skip.
            Array.Clear(ConstantData.IsShowTutorials, 0, ConstantData.IsShowTutorials.Length);

            ConstantData.ResourceAmountWood = 0;
            ConstantData.ResourceAmountIron = 0;
            ConstantData.ResourceAmountGold = 0;
        }

        private void OnDestroy()
        {
        }
    }
}
