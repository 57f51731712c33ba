/*
 * Shows a loading overlay and, on close, starts a screen fade, then hides the overlay and runs a
 * caller callback 0.5 s later.
 */
using TransitionSystem;
using UnityEngine;
using UnityEngine.Events;

namespace MenuSystem.LoadingScreen
{
    public class LoadingScreenController : MonoBehaviour
    {
        [Header("Root Object")]
        [SerializeField]
        private GameObject rootObject;

        public void ShowLoading()
        {
            rootObject.SetActive(true);
        }

        public void CloseLoading(UnityAction events)
        {
            TransitionController.Instance.StartFade(fadeInDuration: 0.5f, stayDuration: 0.5f, fadeOutDuration: 0.5f, tweenType: LeanTweenType.linear);
            // The unscaled 0.5 s delay matches the fade-in duration and runs even at time scale
            // zero; a null callback is skipped.
            LeanTween.delayedCall(0.5f, () => {
                events?.Invoke();
                rootObject.SetActive(false);
            }).setIgnoreTimeScale(true);
        }
    }
}
