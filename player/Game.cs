using UnityEngine;

namespace Player
{
    /// <summary>Registers the scenes and assets the game loads, then opens the first scene.</summary>
    public static class Game
    {
        /// <summary>A fresh world with every scene and asset registered, and the given scene open.</summary>
        public static void Boot(string scene = "Splash")
        {
            Host.Reset();
            Register();
            Host.OpenScene(scene);
        }

        /// <summary>Registers the scenes and assets (also used by tests that open a scene themselves).</summary>
        public static void Register()
        {
            Host.RegisterScene("Splash", SplashScene.Build);
            Host.RegisterScene("Main", MainScene.Build);
            SampleScenes.Register();
            GameAssets.Register();
        }
    }
}
