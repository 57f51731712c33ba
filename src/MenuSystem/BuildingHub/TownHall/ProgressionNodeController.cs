/*
 * Shows one bonus node in a progression row. It holds the node's text, an active mark and a lock
 * overlay. SetActive switches the node instantly, TweenActive animates the same change, and both
 * end with the canvas alpha at 1 or 0.3. SetLocked hides the value, background and active mark and
 * shows the lock instead.
 */
using MenuSystem;
using UnityEngine;
using UnityEngine.EventSystems;
using Utilities;
using UnityEngine.UI;

namespace MenuSystem.BuildingHub.TownHall
{
    public class ProgressionNodeController : MonoBehaviour
    {
        [Header("Appearance")]
        [SerializeField] private GameObject nodeBackground;
        [SerializeField] private GameObject nodeActiveObject;
        [SerializeField] private GameObject lockedGameObject;
        [SerializeField] private CanvasGroup nodeCanvasGroup;
        [SerializeField] private Text nodeValue;

        public void SetValue(string value)
        {
            nodeValue.text = value;
        }
        
        public void SetActive(bool isActive)
        {
            nodeActiveObject.SetActive(isActive);
            nodeCanvasGroup.alpha = isActive ? 1:0.3f;
        }

        public void TweenActive(bool isActive)
        {
            if (isActive)
            {
                nodeActiveObject.SetActive(true);
                // The active mark shrinks from 5 times its size back to normal over 16 frames with
                // exponential easing, while the node fades from 0.3 to 1 over 3 frames.
                nodeActiveObject.transform.localScale = Vector3.one * 5;
                nodeCanvasGroup.alpha = 0.3f;

                LeanTween.scale(nodeActiveObject, Vector3.one,
                    LeanTweenHelper.ConvertFrameToSeconds(16, 30)).setEase(LeanTweenType.easeOutExpo);
                LeanTween.value(gameObject, 0.3f, 1,
                    LeanTweenHelper.ConvertFrameToSeconds(3, 30)).setOnUpdate((float alpha)
                    =>
                {
                    nodeCanvasGroup.alpha = alpha;
                });
            }
            else
            {
                // Turning a node off scales the mark to zero but leaves its object active.
                // TweenActive(true) resets the scale to 5 before growing the mark back.
                nodeActiveObject.transform.localScale = Vector3.one;
                nodeCanvasGroup.alpha = 1;

                LeanTween.scale(nodeActiveObject, Vector3.zero,
                    LeanTweenHelper.ConvertFrameToSeconds(16, 30)).setEase(LeanTweenType.easeOutExpo);
                LeanTween.value(gameObject, 1, 0.3f,
                    LeanTweenHelper.ConvertFrameToSeconds(3, 30)).setOnUpdate((float alpha)
                    =>
                {
                    nodeCanvasGroup.alpha = alpha;
                });
            }
        }

        public void SetLocked(bool isLocked)
        {
            // Unlocking re-enables the active mark whatever the node's state, so SetActive has to
            // run after SetLocked to get the right mark, as UpdateAppearanceOnShow does.
            nodeValue.gameObject.SetActive(!isLocked);
            nodeBackground.SetActive(!isLocked);
            nodeActiveObject.SetActive(!isLocked);
            lockedGameObject.SetActive(isLocked);
        }
    }
}
