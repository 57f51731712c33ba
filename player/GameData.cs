namespace Player
{
    /// <summary>
    /// The game's data assets (ScriptableObjects) in their plainest working form, set on the Main scene's managers:
    /// one entry for each enum value where the code indexes by enum.
    /// </summary>
    internal static partial class GameData
    {
        public static void Fill()
        {
            MenuData();
            RunData();
            SkillData();
            BossData();
        }

        /// <summary>The six bosses' data.</summary>
        static partial void BossData();

        /// <summary>Buildings, characters, bonuses bought in town, corruption, bestiary, tutorials, credits.</summary>
        static partial void MenuData();

        /// <summary>Stages, maps, spawn sequences, enemies, the player prefab, level-up bonuses.</summary>
        static partial void RunData();

        /// <summary>The 45 skills' details, one attribute entry per level.</summary>
        static partial void SkillData();
    }
}
