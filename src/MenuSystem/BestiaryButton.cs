/*
 * Drives how one bestiary entry button looks. The setters push a label text and a sprite into
 * serialized UI references. ToggleLock switches between the unlocked view (image and label shown)
 * and the locked view (lock object shown) and dims the whole button through its canvas group.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MenuSystem
{

    public class BestiaryButton : MonoBehaviour
    {
        #region SerializedField
        [SerializeField] private Text buttonLabel;
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private GameObject lockedObject;
        [SerializeField] private Image buttonImage;
        #endregion

        #region Public Functions
        public void SetupText(string targetText)
        {
            buttonLabel.text = targetText;
        }

        public void SetupImage(Sprite targetSprite)
        {
            buttonImage.sprite = targetSprite;
            // Every sprite assignment puts the image back at unit scale.
            buttonImage.transform.localScale = Vector3.one;
        }
        #endregion

        #region Helper Functions
        public void ToggleLock(bool isLock)
        {
            // Locked buttons are drawn at half opacity and unlocked ones at full, so the lock
            // overlay sits on a faded button.
            canvasGroup.alpha = isLock ? 0.5f : 1f;

            buttonImage.gameObject.SetActive(!isLock);
            buttonLabel.gameObject.SetActive(!isLock);
            lockedObject.SetActive(isLock);
        }
        #endregion
    }
}
