using System.Linq;
using AudioSystem;
using MenuSystem.LoadingScreen;
using SaveSystem;
using ScenesSystem;
using TransitionSystem;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Scene Splash: the splash screen with its logo, the save controller and the transition overlay (loading
    /// screen and fade image). The last two survive into Main.
    /// </summary>
    internal static class SplashScene
    {
        public static void Build()
        {
            GameObject canvas = Make.Obj("SplashCanvas", (Transform)null, true, true);
            var logo = Make.Child<CanvasGroup>(canvas, "LogoCompany");
            logo.alpha = 0f;
            Make.Child<Text>(logo.gameObject, "LogoText").text = "Logo";
            Make.Add<SplashScreenController>(canvas, ("logoCompany", logo));

            Make.Add<SaveController>(Make.Obj("SaveController"));

            Transition();
            Audio();
        }

        /// <summary>The AudioController with its BGM and SFX players (blank clips, three of each kind).</summary>
        public static AudioController Audio()
        {
            GameObject root = Make.Obj("AudioController");
            var bgm = Make.Child<BGMController>(root, "BGMController");
            Make.Add<AudioSource>(bgm.gameObject);
            var sfx = Make.Child<SFXController>(root, "SFXController");
            Make.Add<AudioSource>(sfx.gameObject);
            Make.Set(sfx, "sfxLoopingSource", GameAssets.SfxSource);
            // Music long enough for the beat-timed events (a boss entrance waits for a bar's step, 16 steps at 135 bpm).
            foreach (string field in new[] { "bgmBattle", "bgmBoss" })
                Make.Set(bgm, field, new[] { 0, 1, 2 }.Select(i => AudioClip.Create(field + i, 44100 * 60, 1, 44100, false)).ToArray());
            Host.FillPlaceholders(root, 3);
            return Make.Add<AudioController>(root, ("bgmController", bgm), ("sfxController", sfx));
        }

        /// <summary>The TransitionController with its loading screen and fade overlay.</summary>
        public static TransitionController Transition()
        {
            GameObject root = Make.Obj("TransitionController", (Transform)null, true, true);
            GameObject loading = Make.Obj("LoadingScreen", root, true, true);
            GameObject loadingRoot = Make.Obj("LoadingRoot", loading, false, true);
            Make.Child<Text>(loadingRoot, "LoadingText").text = "Loading...";
            var loadingScreen = Make.Add<LoadingScreenController>(loading, ("rootObject", loadingRoot));
            GameObject fade = Make.Obj("Fade", root, false, true);
            Make.Add<Image>(fade).color = new Color(0f, 0f, 0f, 0f);
            return Make.Add<TransitionController>(root,
                ("loadingScreenController", loadingScreen),
                ("fadeSpriteRenderer", (RectTransform)fade.transform));
        }
    }
}
