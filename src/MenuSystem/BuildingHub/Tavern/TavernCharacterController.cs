/*
 * Drives one character entry in the tavern list, using the same owner, selection and sold-out
 * pattern as the market entries. It adds a pulsing "new" tag and a locked state that swaps the
 * icon frame for a lock icon. Setup stores the index and owner, and SetupButtonData fills the
 * texts and starts the tag pulse. SetEnable, SetLocked, SetNewTag and SetPriceColor then adjust
 * the look independently of one another. Hover and click report the index back to the owner.
 */
using PlayerSystem;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utilities;

namespace MenuSystem.BuildingHub.Tavern
{
    public class TavernCharacterController : MonoBehaviour, ISelectable, IPointerEnterHandler, IPointerClickHandler
    {
        [Header("Appearance")]
        [SerializeField] private CanvasGroup mainButtonAppearance;
        [SerializeField] private Image mainButtonImage;
        [SerializeField] private GameObject selectedTag;
        [SerializeField] private Sprite selectedSprite;
        [SerializeField] private Sprite unselectedSprite;
        [SerializeField] private RectTransform newTag;
        [SerializeField] private Image itemIcon;
        [SerializeField] private Text itemName;
        [SerializeField] private Text itemDescription;
        [SerializeField] private GameObject priceRoot;
        [SerializeField] private Text itemPrice;
        [SerializeField] private Color enoughGoldColor;
        [SerializeField] private Color notEnoughGoldColor;
        [SerializeField] private GameObject soldOutTag;
        [SerializeField] private GameObject lockedIcon;
        [SerializeField] private GameObject buyIndicator;
        
        private int _index;
        /// <summary>
        /// Defaults to false, so selection changes use the dimmed sold-out values until
        /// SetEnable(true, ...) has been called.
        /// </summary>
        private bool _isEnable;
        private PlayerCharacterEnum _characterEnum;
        private IButtonOwner _buttonOwner;
        
        public GameObject GameObject()
        {
            return gameObject;
        }

        public void Setup(int index, IButtonOwner buttonOwner)
        {
            _index = index;
            _buttonOwner = buttonOwner;
        }
                
        public void SetSelected()
        {
            selectedTag.SetActive(true);
            mainButtonImage.sprite = selectedSprite;
            if (!_isEnable)
            {
                mainButtonAppearance.alpha = 1;
                mainButtonImage.GetComponent<CanvasGroup>().alpha = 0.3f;
            }
        }
				
        public void SetUnSelected()
        {
            selectedTag.SetActive(false);
            mainButtonImage.sprite = unselectedSprite;
            if (!_isEnable)
            {
                mainButtonAppearance.alpha = 0.3f;
                mainButtonImage.GetComponent<CanvasGroup>().alpha = 0.1f;
            }
        }

        public void SetupButtonData(PlayerCharacterEnum characterEnum, Sprite itemSprite, string name,
            string description, string price)
        {
            _characterEnum = characterEnum;
            itemIcon.sprite = itemSprite;
            itemName.text = name;
            itemDescription.text = description;
            itemPrice.text = price;

            // Starts a looping ping-pong fade of the new tag toward alpha 0, lasting 20 frames at
            // 30 fps each way. SetNewTag only shows or hides the tag's object and does not touch
            // this tween.
            LeanTween.alpha(newTag, 0, LeanTweenHelper.ConvertFrameToSeconds(20, 30)).setLoopPingPong();
        }

        public void SetEnable(bool isEnable, int currentSelectedIndex)
        {
            _isEnable = isEnable;
            buyIndicator.SetActive(_isEnable);
            soldOutTag.SetActive(!isEnable);
            priceRoot.SetActive(isEnable);
            if (!isEnable)
            {
                mainButtonImage.GetComponent<CanvasGroup>().alpha = 0.1f;
                // A sold-out entry is fully opaque only while it is the current selection. For
                // example, index 1 with currentSelectedIndex 1 gives alpha 1; otherwise it gives
                // 0.3.
                mainButtonAppearance.alpha = currentSelectedIndex == _index ? 1f : 0.3f;
            }
            else
            {
                mainButtonImage.GetComponent<CanvasGroup>().alpha = 1f;
                mainButtonAppearance.alpha = 1;
            }
        }

        public void SetLocked(bool isLocked)
        {
            lockedIcon.gameObject.SetActive(isLocked);
            // Hides the object two levels above the icon in the hierarchy rather than the icon
            // itself. Restructuring the prefab would change what gets hidden here.
            itemIcon.transform.parent.parent.gameObject.SetActive(!isLocked);
        }

        public void SetPriceColor(bool isEnoughGold)
        {
            itemPrice.color = isEnoughGold ? enoughGoldColor : notEnoughGoldColor;
        }

        public void SetNewTag(bool isNew)
        {
            // Only toggles visibility; the pulse started in SetupButtonData keeps its own timing.
            newTag.gameObject.SetActive(isNew);
        }

        public PlayerCharacterEnum GetCharacterEnum()
        {
            return _characterEnum;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Hover and click both report the same index to the owner.
            _buttonOwner.SelectButtonWithIndex(_index);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            _buttonOwner.SelectButtonWithIndex(_index);
        }
    }
}
