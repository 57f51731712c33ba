/*
 * Shows a popup with an image, a title and one button. ShowDisplay fills the content, fades the
 * panel in while stretching it vertically from zero, and rebinds the button. HideDisplay fades the
 * panel out and then deactivates the root. The input lock held in UIController is set by
 * HideDisplay and cleared when either animation finishes. While this component is enabled, an
 * indicator pulses in a loop that OnDisable cancels.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities;

namespace MenuSystem.BuildingHub.Tavern
{
    public class UnlockPanelController : MonoBehaviour
    {
        [SerializeField] private GameObject rootObject;
        [SerializeField] private CanvasGroup mainCanvasGroup;
        [SerializeField] private Image showImage;
        [SerializeField] private Text titleText;
        [SerializeField] private Button button;
        [SerializeField] private CanvasGroup indicator;

        private int _loopAlphaLeanTweenId;

        private void Start()
        {
            // The root stays hidden until ShowDisplay activates it.
            rootObject.SetActive(false);
        }

        private void OnEnable()
        {
            indicator.alpha = 1;
            // Pulses the indicator between alpha 1 and 0.2 over 20 frames at 30 fps each way. The
            // id is kept so that OnDisable can cancel exactly this loop.
            _loopAlphaLeanTweenId = LeanTween.value(gameObject, 1, 0.2f, LeanTweenHelper.ConvertFrameToSeconds(20, 30)).setOnUpdate((float alpha) =>
            {
                indicator.alpha = alpha;
            }).setLoopPingPong().id;
        }

        public void ShowDisplay(Sprite sprite, string title, UnityAction buttonFunction)
        {
            rootObject.SetActive(true);
            // Clearing the button first means only the buttonFunction passed to this call runs,
            // even after several ShowDisplay calls.
            button.onClick.RemoveAllListeners();
            
            showImage.sprite = sprite;
            titleText.text = title;
            
            mainCanvasGroup.alpha = 0;
            LeanTween.value(gameObject, 0, 1, LeanTweenHelper.ConvertFrameToSeconds(5, 30)).setOnUpdate((float alpha) =>
            {
                mainCanvasGroup.alpha = alpha;
            });

            // Both the fade and the vertical scale-in run over 5 frames. ShowDisplay never sets
            // the input lock itself; it only clears it once the scale-in completes.
            mainCanvasGroup.transform.localScale = new Vector3(1, 0, 1);
            LeanTween.scaleY(mainCanvasGroup.gameObject, 1, LeanTweenHelper.ConvertFrameToSeconds(5, 30)).setOnComplete(() =>
            {
                UIController.instance.SetIsLockInput(false);
            });

            button.onClick.AddListener(buttonFunction);
        }

        public void HideDisplay()
        {
            // Input stays locked during the 3-frame fade-out and is released only after the root
            // has been deactivated.
            UIController.instance.SetIsLockInput(true);
            LeanTween.value(gameObject, 1, 0, LeanTweenHelper.ConvertFrameToSeconds(3, 30)).setOnUpdate((float alpha) =>
            {
                mainCanvasGroup.alpha = alpha;
            }).setOnComplete(() =>
            {
                rootObject.SetActive(false);
                UIController.instance.SetIsLockInput(false);
            });
        }

        private void OnDisable()
        {
            LeanTweenHelper.CheckAndCancelLeanTween(_loopAlphaLeanTweenId);
        }
    }
}
