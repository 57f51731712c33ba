using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace MenuSystem.GameplayMenu
{
    /// <summary>
    /// Controls one tutorial page on the HUD. Setup fills in its text and parks it off screen,
    /// MoveInsideScreen slides it in from the left, MoveUpInOrder pushes it up 80 units to make
    /// room for a newer page, and ClearSelf fades it out and destroys it. ForceClear cancels stored
    /// tweens and destroys it at once during HUD teardown.
    /// </summary>
    public class TutorialObjectController : MonoBehaviour
    {
        private GameplayHUDController _controller;
        private CanvasGroup _canvasGroup;
        
        private int _moveInsideLTid;
        private int _moveUpLTid;
        private int _clearSelfLTid;
        
        public void Setup(GameplayHUDController controller, string text)
        {
            _controller = controller;
            // The canvas group is cached here, so Setup must run before ClearSelf fades alpha.
            _canvasGroup = GetComponent<CanvasGroup>();
            
            GetComponentInChildren<TextMeshProUGUI>().text = text;
            
            // Placed far off to the left so the page is not visible before MoveInsideScreen
            // positions it.
            transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(-999999, -368);
        }

        public void MoveInsideScreen()
        {
            LeanTween.delayedCall(0.03f, ()=>
            {
                // The rect width is read inside the 0.03 s delayed call, after the text was set.
                // The page starts exactly one width left of x = 0 and then eases to 0.
                transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(-gameObject.transform.GetComponent<RectTransform>().rect.width, -360);
                _moveInsideLTid = LeanTween.moveX(gameObject.transform.GetComponent<RectTransform>(), 0, LeanTweenHelper.ConvertFrameToSeconds(29, 30))
                    .setDelay(0.03f).setEaseOutExpo().id;
            });
        }

        public void MoveUpInOrder()
        {
            // Moves up 80 from where the page is now, so older pages stack above newer ones.
            _moveUpLTid = LeanTween.moveY(gameObject.transform.GetComponent<RectTransform>(), transform.GetComponent<RectTransform>().anchoredPosition.y + 80,
                LeanTweenHelper.ConvertFrameToSeconds(29, 30))
                .setDelay(0.03f).setEaseOutExpo().id;
        }
        
        public void ClearSelf()
        {
            // Waits 1 s, fades alpha from 1 to 0, and destroys the object when the fade ends.
            LeanTween.value(gameObject, 1, 0, LeanTweenHelper.ConvertFrameToSeconds(29, 30))
                .setDelay(1f)
                .setOnUpdate(alpha => { _canvasGroup.alpha = alpha; })
                .setOnComplete(()=>
                {
                    Destroy(gameObject);
                });
        }

        public void ForceClear()
        {
            LeanTweenHelper.CheckAndCancelLeanTween(_moveInsideLTid);
            LeanTweenHelper.CheckAndCancelLeanTween(_moveUpLTid);
            LeanTweenHelper.CheckAndCancelLeanTween(_clearSelfLTid);
            
            Destroy(gameObject);
        }
    }
}
