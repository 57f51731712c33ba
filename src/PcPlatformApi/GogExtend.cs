/*
 * Connects the game's achievement enum to Galaxy stats through GalaxyManager. The id sent for an
 * achievement is its enum integer value plus one, as a string. The check path reads the unlocked
 * flag of every enum member from Galaxy into ConstantData.UnlockedAchievements by enum index. It
 * then asks AchievementHelper to re-evaluate the unlock-all case from those flags.
 */
using AchievementSystem;
using Utilities;

namespace PcPlatformApi
{
    public class GogExtend : SingletonMonoBehaviour<GogExtend>
    {
        public void UnlockAchievementGog(AchievementEnum achievementEnum)
        {
            HandleUnlockAchievementGog(achievementEnum);
        }

        private void HandleUnlockAchievementGog(AchievementEnum achievementName)
        {
            // Unlocking is skipped with an error log while the stats interface is unavailable.
            if (GalaxyManager.Instance.StatsAndAchievements == null)
            {
                UnityEngine.Debug.LogError("StatsAndAchievements is not exited");
                return;
            }

            // Ids are offset by one, e.g. enum value 0 is sent as "1" and value 4 as "5".
            GalaxyManager.Instance.StatsAndAchievements.SetAchievement(((int)achievementName + 1).ToString());
        }
        
        public void CheckUnlockAchievementGog()
        {
            HandleCheckUnlockedAchievement();
        }

        private void HandleCheckUnlockedAchievement()
        {
            var achievementEnums = EnumHelper.CreateListFromEnum<AchievementEnum>();

            UnityEngine.Debug.LogError("check unlock");
            UnityEngine.Debug.LogError(achievementEnums.Count);


            foreach (var achievementEnum in achievementEnums)
            {
                bool isUnlock = GalaxyManager.Instance.StatsAndAchievements.GetAchievement(((int)achievementEnum + 1).ToString());
                UnityEngine.Debug.LogError(achievementEnum.ToString() + " " + isUnlock.ToString());

                // UnlockedAchievements is indexed by enum value, so it needs at least as many
                // slots as the enum has members.
                ConstantData.UnlockedAchievements[(int)achievementEnum] = isUnlock;
            }

            AchievementHelper.CheckUnlockAllAchievement();
        }

        public void ResetAchievement()
        {
            GalaxyManager.Instance.StatsAndAchievements.ResetStatsAndAchievements();
        }
    }
}
