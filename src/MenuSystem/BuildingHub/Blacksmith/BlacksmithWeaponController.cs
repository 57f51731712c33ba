/*
 * A selectable list button for one blacksmith weapon. The owner calls Setup with the button's
 * index, fills it through SetupButtonData, and sets its state with SetEnable, SetLocked,
 * SetPriceColor and SetNewTag. Hover and click send the index back to the owner's
 * SelectButtonWithIndex. Selection swaps the sprite and the selected tag, and changes opacity only
 * when the button is disabled.
 */
using ItemSystem;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MenuSystem.BuildingHub.Blacksmith
{
    public class BlacksmithWeaponController : MonoBehaviour , ISelectable, IPointerEnterHandler, IPointerClickHandler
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
        /// When true, selection changes keep the full opacity set by SetEnable.
        /// </summary>
        private bool _isEnable;
        
        private WeaponTypeEnum _weaponEnum;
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
            
            
            // Enabled buttons stop here. Only disabled ones change opacity with selection.
            if (_isEnable) return;

            
            mainButtonAppearance.alpha = 1;
            // A selected disabled button shows its outer group at 1 and its image at 0.3.
            // Unselected, these drop to 0.3 and 0.1.
            mainButtonImage.GetComponent<CanvasGroup>().alpha = 0.3f;
        }

        public void SetUnSelected()
        {
            selectedTag.SetActive(false);
            mainButtonImage.sprite = unselectedSprite;

            
            if (_isEnable) return;
            
            
            mainButtonAppearance.alpha = 0.3f;
            mainButtonImage.GetComponent<CanvasGroup>().alpha = 0.1f;
        }

        public void SetupButtonData(WeaponTypeEnum weaponEnum, Sprite itemSprite, string name, string description, string price)
        {
            _weaponEnum = weaponEnum;
            itemIcon.sprite = itemSprite;
            itemName.text = name;
            itemDescription.text = description;
            itemPrice.text = price;
            
            // The new tag's alpha tweens to 0 and back in an endless ping-pong.
            LeanTween.alpha(newTag, 0f, Utilities.LeanTweenHelper.ConvertFrameToSeconds(20, 30)).setLoopPingPong();
        }

        /// <summary>
        /// A disabled button shows the sold-out tag instead of the price and buy indicator.
        /// </summary>
        public void SetEnable(bool isEnable, int currentSelectedIndex)
        {
            _isEnable = isEnable;
            
            buyIndicator.SetActive(_isEnable);
            soldOutTag.SetActive(!isEnable);
            priceRoot.SetActive(isEnable);

            if (!isEnable)
            {
                mainButtonImage.GetComponent<CanvasGroup>().alpha = 0.1f;
                // Passing the owner's selected index keeps a disabled button fully visible while
                // it is highlighted. For example, a button at index 2 with selection 2 gets 1, and
                // with selection 0 it gets 0.3.
                mainButtonAppearance.alpha = currentSelectedIndex == _index ? 1 : 0.3f;

                return;
            }
            
            mainButtonImage.GetComponent<CanvasGroup>().alpha = 1;
            mainButtonAppearance.alpha = 1f;
        }

        /// <summary>
        /// Swaps the item icon for the lock icon. This is separate from the enabled or sold-out
        /// state.
        /// </summary>
        public void SetLocked(bool isLocked)
        {
            lockedIcon.gameObject.SetActive(isLocked);
            itemIcon.gameObject.SetActive(!isLocked);
        }

        /// <summary>
        /// Only the price text's color changes. The enabled state and the buy indicator are left as
        /// they are.
        /// </summary>
        public void SetPriceColor(bool isEnoughGold)
        {
            itemPrice.color = isEnoughGold ? enoughGoldColor : notEnoughGoldColor;
        }

        public void SetNewTag(bool isNew)
        {
            newTag.gameObject.SetActive(isNew);
        }

        public WeaponTypeEnum GetWeaponEnum()
        {
            return _weaponEnum;
        }

        /// <summary>
        /// Hovering selects the button through its owner, just as a click does.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            _buttonOwner.SelectButtonWithIndex(_index);
        }

        /// <summary>
        /// A click only selects. The owner decides what selection leads to.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            _buttonOwner.SelectButtonWithIndex(_index);
        }
    }
}
