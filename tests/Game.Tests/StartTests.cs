using UnityEngine;
using Utilities;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void SplashLoadsTheSavedSettings()
        {
            World.Boot();
            World.Save(_ => FBPP.SetFloat(Globals.BGMVolumeSaveString, 0.25f));
            Host.Run(1f);
            Assert.Equal(0.25f, ConstantData.BGMVolume);
        }
    }
}
