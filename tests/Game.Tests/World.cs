using System;
using System.IO;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>Starts the program from a scene in a fresh world, with its save folder in a new temporary folder.</summary>
    public static class World
    {
        public static string Folder { get; private set; }

        public static void Boot(string scene = "Splash")
        {
            Folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("GAME_DATA_FOLDER", Folder);
            UnityEngine.Random.InitState(1);
            Player.Game.Boot(scene);
        }

        /// <summary>The screen on top of UIController's stack, or Non when there is none yet.</summary>
        public static MenuSystem.UIType Menu
        {
            get
            {
                var ui = MenuSystem.UIController.instance;
                if (ui == null) return MenuSystem.UIType.Non;
                try { return ui.GetCurrentUIType(); }
                catch (InvalidOperationException) { return MenuSystem.UIType.Non; }
            }
        }

        /// <summary>Runs frames until the given screen is on top (at most the given seconds).</summary>
        public static bool RunUntilMenu(MenuSystem.UIType menu, float seconds = 15f) => Host.RunUntil(() => Menu == menu, seconds);

        /// <summary>The save file the game writes (FBPP's file under SaveFolder/0).</summary>
        public static string SaveFile => Path.Combine(Folder, "SaveFolder", "0", "saveFile.txt");

        /// <summary>Writes a save file before the start, as an earlier session would have.</summary>
        public static void Save(Action<FBPPConfig> write)
        {
            var config = new FBPPConfig
            {
                SaveFileName = "saveFile.txt", AutoSaveData = false, ScrambleSaveData = true,
                EncryptionSecret = "encryption-secret-default", SaveFilePath = Path.GetDirectoryName(SaveFile) + "/"
            };
            Directory.CreateDirectory(config.SaveFilePath);
            FBPP.Start(config);
            write(config);
            FBPP.Save();
        }
    }
}
