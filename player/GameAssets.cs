using UnityEngine;

namespace Player
{
    /// <summary>The assets the game loads through Addressables: the UI prefab, the master pool prefab and its pools.</summary>
    internal static partial class GameAssets
    {
        public const string UiKey = "UIController";
        public const string MasterPoolKey = "MasterObjectPool";

        /// <summary>The pooled audio source that SFXController plays one-shot sounds from (pool named after it).</summary>
        public static GameObject SfxSource { get; private set; }

        public static void Register()
        {
            Host.RegisterAsset(UiKey, Host.BuildAsset(UiPrefab.Build));
            SfxSource = Host.BuildAsset(() =>
            {
                GameObject source = Make.Obj("SfxSource");
                Make.Add<AudioSource>(source);
                return source;
            });
            RunAssets();
            SkillAssets();
            BossAssets();
        }

        /// <summary>The prefabs of the 45 skills and their pools.</summary>
        static partial void SkillAssets();

        /// <summary>The six bosses' prefabs, their attack prefabs and pools.</summary>
        static partial void BossAssets();

        /// <summary>The master pool prefab with its pools and labels, and the prefabs of a run (player, enemies, map, drops, skills, bosses).</summary>
        static partial void RunAssets();
    }
}
