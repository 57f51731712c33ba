/*
 * Writes a save holding a BGM volume of 0.25 before boot, then checks the main menu loads that
 * volume.
 */
using MenuSystem;
using UnityEngine;
using Utilities;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void SplashReachesTheMainMenuWithTheSavedSettings()
        {
            World.Boot();
            World.Save(_ => FBPP.SetFloat(Globals.BGMVolumeSaveString, 0.25f));

            Assert.True(World.RunUntilMenu(UIType.MainMenu));
            Assert.Equal(0.25f, ConstantData.BGMVolume);
        }
    }
}
