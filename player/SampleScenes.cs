namespace Player
{
    /// <summary>The Signaler sample scenes.</summary>
    internal static class SampleScenes
    {
        public static void Register()
        {
        }
    }
}
