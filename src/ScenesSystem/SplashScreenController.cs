/*
 * Plays a timed start-up sequence from Start as a coroutine. It prepares and loads saved data,
 * fades the logo canvas group in and out, then starts loading the "Main" scene asynchronously and
 * shows the shared loading screen. The waits add up to three seconds between Start and the scene
 * load call.
 */
using System.Collections;
using SaveSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utilities;

namespace ScenesSystem
{
    public class SplashScreenController : MonoBehaviour
    {
        [SerializeField] private CanvasGroup logoCompany;
        private Coroutine _loadAsyncSceneCoroutine;

        private void Start()
        {
            _loadAsyncSceneCoroutine = StartCoroutine(SplashPlay());
        }

        private IEnumerator SplashPlay()
        {
            // The save system is initialised before Load runs, with half a second between the two.
            SaveController.Instance.InitializedFileBasedPlayerPref();
            yield return new WaitForSeconds(0.5f);
            SaveController.Instance.Load();
            // Each fade lasts 0.5 s and runs inside the wait that follows it, so the logo stays
            // fully visible for about one second.
            LeanTween.alphaCanvas(logoCompany, 1, 0.5f);
            yield return new WaitForSeconds(1.5f);
            LeanTween.alphaCanvas(logoCompany, 0, 0.5f);
            yield return new WaitForSeconds(1f);
            SceneManager.LoadSceneAsync("Main");
            TransitionSystem.TransitionController.Instance.ToggleLoading(true);
        }

        /// <summary>
        /// Index 0 selects the display's native size. Any other index n uses
        /// SupportedResolutions[n-1], so a saved index of 2 picks the second listed resolution. The
        /// window mode index is used directly.
        /// </summary>
        private void SetSize()
        {
            var selectedResolutionIndex = ConstantData.SelectedResolutionIndexForSave;
            var selectedFullScreenIndex = ConstantData.SelectedWindowModeIndexForSave;
            if (selectedResolutionIndex == 0)
            {
                Screen.SetResolution(Display.main.systemWidth,
                    Display.main.systemHeight, Globals.SupportedFullScreenModes[selectedFullScreenIndex]);
                return;
            }
            Screen.SetResolution(Globals.SupportedResolutions[selectedResolutionIndex-1].Horizontal,
                Globals.SupportedResolutions[selectedResolutionIndex-1].Vertical, Globals.SupportedFullScreenModes[selectedFullScreenIndex]);
        }
    }   
}
