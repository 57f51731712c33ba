using DataManagerSystem;
using PcPlatformApi;
using PlayerSystem;
using SkillSystem;
using Utilities;

namespace AchievementSystem
{
    /// <summary>
    /// Unlocks achievements in ConstantData.UnlockedAchievements from the counters the game keeps,
    /// against the thresholds in Globals. A check only ever sets flags, never clears them, and
    /// every new unlock goes on to GOG and rechecks Perfection.
    /// </summary>
    public static class AchievementHelper
    {
        /// <summary>
        /// The kill tiers are checked one by one, so a count past the highest threshold unlocks all
        /// three at once.
        /// </summary>
        public static void CheckKillCount()
        {
            if (ConstantData.EnemiesKillCount >= Globals.KillAmountRequire1)
            {
                Unlock(AchievementEnum.Hunter);
            }

            if (ConstantData.EnemiesKillCount >= Globals.KillAmountRequire2)
            {
                Unlock(AchievementEnum.Destroyer);
            }

            if (ConstantData.EnemiesKillCount >= Globals.KillAmountRequire3)
            {
                Unlock(AchievementEnum.Annihilator);
            }
        }

        /// <summary>
        /// The first death is enough.
        /// </summary>
        public static void CheckDead()
        {
            Unlock(AchievementEnum.FirstTimer);
        }

        public static void CheckHealing()
        {
            if (ConstantData.HealingCount >= Globals.HealingCountAchievement)
            {
                Unlock(AchievementEnum.CanYouFeelMyHealth);
            }
        }

        public static void CheckOpenChest()
        {
            if (ConstantData.OpenChestCount >= Globals.OpenChestCountAchievement)
            {
                Unlock(AchievementEnum.IsThisALootBox);
            }
        }

        public static void CheckStayStill()
        {
            if (ConstantData.CurrentStandingStillDuration >= Globals.StandingStillDurationAchievement)
            {
                Unlock(AchievementEnum.TheWayofZen);
            }
        }

        public static void CheckCurrentLevel()
        {
            if (PlayerDataManager.Instance.GetCurrentLevel() >= Globals.LevelAchievement)
            {
                Unlock(AchievementEnum.GettingStronger);
            }
        }

        /// <summary>
        /// Called after a building has gained a level, so the first upgrade unlocks it.
        /// </summary>
        public static void CheckUpgradeBuilding()
        {
            Unlock(AchievementEnum.ConstructionSite);
        }

        public static void CheckUseBurst()
        {
            if (ConstantData.CurrentBurstCount >= Globals.BurstCountAchievement)
            {
                Unlock(AchievementEnum.Overflow);
            }
        }

        /// <summary>
        /// Unlocks once every skill has been tried at some level, across all runs, since
        /// TrySkillLevels is saved.
        /// </summary>
        public static void CheckTrySkill()
        {
            foreach (SkillLevelEnum skillLevel in ConstantData.TrySkillLevels)
            {
                if (skillLevel == SkillLevelEnum.NotLearned)
                {
                    return;
                }
            }

            Unlock(AchievementEnum.SkillLearning);
        }

        /// <summary>
        /// Unlocks when the given skill is a tier 3 skill, one built from other skills, and the
        /// player now owns it at some level.
        /// </summary>
        public static void CheckUnlockTier3(SkillTypeEnum skillType)
        {
            if (ItemDataManager.Instance.GetSkillTier((int)skillType) != 3)
            {
                return;
            }

            if (ConstantData.OwnSkillLevels[(int)skillType] == SkillLevelEnum.NotLearned)
            {
                return;
            }

            Unlock(AchievementEnum.SkillMastering);
        }

        /// <summary>
        /// Perfection unlocks once every other achievement is unlocked.
        /// </summary>
        public static void CheckUnlockAllAchievement()
        {
            for (int i = 0; i < ConstantData.UnlockedAchievements.Length; i++)
            {
                if (i == (int)AchievementEnum.Perfection)
                {
                    continue;
                }

                if (!ConstantData.UnlockedAchievements[i])
                {
                    return;
                }
            }

            Unlock(AchievementEnum.Perfection);
        }

        private static void Unlock(AchievementEnum achievement)
        {
            if (ConstantData.UnlockedAchievements[(int)achievement])
            {
                return;
            }

            ConstantData.UnlockedAchievements[(int)achievement] = true;
            GogExtend.Instance.UnlockAchievementGog(achievement);
            CheckUnlockAllAchievement();
        }
    }
}
