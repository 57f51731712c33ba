namespace Player
{
    /// <summary>The game's data assets (ScriptableObjects) in their plainest working form, set on the Main scene's managers.</summary>
    internal static class GameData
    {
        public static void Fill()
        {
        }
    }
}
