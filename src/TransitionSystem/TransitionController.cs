/*
 * Scene-wide singleton for screen transitions. It forwards show and close requests to the loading
 * screen and drives a full-screen image used for black fades and white flashes. The image's
 * starting colour is cached in Start and restored after every fade or flash, so Start must run
 * before either is used.
 */
using MenuSystem.LoadingScreen;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TransitionSystem
{
    public class TransitionController : SingletonMonoBehaviour<TransitionController>
    {
        [SerializeField] LoadingScreenController loadingScreenController;
        [SerializeField] private RectTransform fadeSpriteRenderer;
        private Image _fadeImage;
        private Color _defaultFadeColor;

        private void Start()
        {
            _fadeImage = fadeSpriteRenderer.GetComponent<Image>();
            _defaultFadeColor = _fadeImage.color;
        }

        #region Loading Screen Transition

        /// <summary>
        /// The callback is passed on only when closing; it is ignored when showing.
        /// </summary>
        public void ToggleLoading(bool isShow, UnityAction events = null)
        {
            if (isShow)
            {
                loadingScreenController.ShowLoading();
            }
            else
            {
                loadingScreenController.CloseLoading(events);
            }
        }

        #endregion

        /// <summary>
        /// Fades to opaque black, holds, then fades back to transparent, with each step chained
        /// from the completion of the one before. All three steps ignore Time.timeScale, so they
        /// run while the game is paused. The ease type applies only to the fade-out.
        /// </summary>
        public void StartFade(float fadeInDuration, float stayDuration, float fadeOutDuration, LeanTweenType tweenType = LeanTweenType.linear)
        {
            fadeSpriteRenderer.gameObject.SetActive(true);
            LeanTween.color(fadeSpriteRenderer, new Color(0, 0, 0, 1), fadeInDuration).setOnComplete(() =>
            {
                LeanTween.delayedCall(stayDuration, () =>
                {
                    LeanTween.color(fadeSpriteRenderer, new Color(0, 0, 0, 0), fadeOutDuration).setOnComplete(() =>
                    {
                        fadeSpriteRenderer.gameObject.SetActive(false);
                        ResetFade();
                    }).setEase(tweenType).setIgnoreTimeScale(true);
                }).setIgnoreTimeScale(true);
            }).setIgnoreTimeScale(true);
        }

        private void ResetFade()
        {
            _fadeImage.color = _defaultFadeColor;
            fadeSpriteRenderer.gameObject.SetActive(false);
        }
        
        /// <summary>
        /// Turns the image white at once with no tween, and restores the default colour after
        /// flashDuration of unscaled time.
        /// </summary>
        public void StartFlash(float flashDuration)
        {
            fadeSpriteRenderer.gameObject.SetActive(true);
            _fadeImage.color = Color.white;
            LeanTween.delayedCall(flashDuration, ResetFade).setIgnoreTimeScale(true);
        }
    }
}
