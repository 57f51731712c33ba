/*
 * Shows scrolling credits built from a text asset. Start turns each line into rich text, measures
 * the laid-out height to work out start and end positions off screen, and hides the root.
 * ShowDisplay restarts an endlessly repeating scroll from the start position. Any key press fades
 * the screen, locks input, and tears the credits down one second later, and TeardownDisplay
 * cancels the scroll tween by its stored id.
 */
using AudioSystem;
using InputSystem;
using TransitionSystem;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace MenuSystem.CreditsMenu
{
    public class CreditsMenuController : MonoBehaviour, IMenuUI
    {
        [SerializeField] private GameObject rootObject;
        
        [SerializeField] private TextAsset creditsTextAsset;
        [SerializeField] private TMPro.TextMeshProUGUI creditsText;
        
        private float _startPositionY;
        private float _endPositionY;

        /// <summary>
        /// Id of the repeating scroll tween, kept so that TeardownDisplay can cancel it.
        /// </summary>
        private int _leanTweenLoopCredits;
        
        #region Initialization and Teardown

        private void Start()
        {
            //prepare credits text
            creditsText.text = string.Empty;
            
            //split text asset
            string[] rawTexts = creditsTextAsset.text.Split('\n');
            
            //for each split text add to credits
            for (int i = 0; i < rawTexts.Length; i++)
            {
                // Every line gets a "\n" back after processing, including the last piece of the
                // split.
                creditsText.text += CheckCustomTag(rawTexts[i]) + "\n";
            }
            
            //calculate start & end position credits
            RectTransform rectTransform = creditsText.GetComponent<RectTransform>();
            // Forces layout now so that sizeDelta reflects the new text before its height is read.
            LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
            float rectLength = rectTransform.sizeDelta.y;
            
            // Starts half the text height plus 600 below centre and ends the same distance above
            // it. For a text 2000 units high that gives -1600 and +1600.
            _startPositionY = -(rectLength / 2f + 600);
            _endPositionY = -_startPositionY;
            
            rootObject.SetActive(false);
        }

        /// <summary>
        /// Wraps a line in a TextMeshPro size tag based on its marker. Markers are checked in this
        /// order: [img1], [img2], [main-header], [header], and only the first one found is applied.
        /// For example "[header]Art" becomes "&lt;size=112%&gt;ART&lt;/size&gt;", and a line
        /// without a marker is returned unchanged.
        /// </summary>
        private string CheckCustomTag(string rawText)
        {
            if (rawText.Contains("[img1]"))
            {
                rawText = rawText.Replace("[img1]", string.Empty);
                rawText = "<size=400%>" + rawText + "</size>";
                return rawText;
            }

            if (rawText.Contains("[img2]"))
            {
                rawText = rawText.Replace("[img2]", string.Empty);
                rawText = "<size=300%>" + rawText + "</size>";
                return rawText;
            }

            if (rawText.Contains("[main-header]"))
            {
                rawText = rawText.Replace("[main-header]", string.Empty);
                rawText = "<size=143%>" + rawText.ToUpper() + "</size>";
                return rawText;
            }
            
            if (rawText.Contains("[header]"))
            {
                rawText = rawText.Replace("[header]", string.Empty);
                rawText = "<size=112%>" + rawText.ToUpper() + "</size>";
                return rawText;
            }
            
            return rawText;
        }
        
        #endregion

        private void Update()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.Credits))
            {
                return;
            }
            
            if (Input.anyKeyDown)
            {
                SingletonMonoBehaviour<TransitionController>.Instance.StartFade(0.5f, 0.5f, 0.5f, LeanTweenType.linear);
                // Input stays locked through the fade while the credits are removed, so a second
                // key press cannot start another exit.
                UIController.instance.SetLockInputDuration(1.55f, true);

                LeanTween.delayedCall(1f, () =>
                {
                    // Teardown is delayed by 1 s and runs with time scale ignored.
                    UIController.instance.TeardownSpecificMenu(UIType.Credits);
                }).setIgnoreTimeScale(true);
            }
        }

        public void ShowDisplay(bool isPlayStartAnimation = false)
        {
            UIController.instance.SetLockInputDuration(0.3f, true);

            // The x position is taken from this controller's own transform, and y is reset so that
            // each showing scrolls from the bottom.
            creditsText.transform.localPosition = new Vector3(transform.localPosition.x, _startPositionY);
            // A repeat count of -1 loops the 36 s scroll until it is cancelled.
            _leanTweenLoopCredits = LeanTween.moveLocalY(creditsText.gameObject, _endPositionY, 36f).setRepeat(-1)
                .setIgnoreTimeScale(true).id;
            
            rootObject.SetActive(true);
        }

        public void TeardownDisplay()
        {
            rootObject.SetActive(false);
            
            LeanTweenHelper.CheckAndCancelLeanTween(_leanTweenLoopCredits);
        }
    }   
}
