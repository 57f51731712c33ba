/*
 * Drives one market entry in a list that an owner object manages. The owner calls Setup with the
 * entry's position and itself, SetupButtonData to fill the icon, texts and the bonus the entry
 * stands for, SetEnable to switch between the buyable look and the sold-out look, and
 * SetPriceColor to show whether the player can afford it. Hover and click both send the stored
 * index back to the owner through SelectButtonWithIndex. The selection methods read the flag that
 * SetEnable writes, so the sold-out dimming only follows selection changes correctly after
 * SetEnable has run.
 */
using ItemSystem;
using PlayerSystem;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utilities;

namespace MenuSystem.BuildingHub.Market
{
    public class MarketItemController: MonoBehaviour, ISelectable, IPointerEnterHandler, IPointerClickHandler
    {
        [Header("Appearance")] 
        [SerializeField] private CanvasGroup mainButtonAppearance;
        [SerializeField] private Image mainButtonImage;
        [SerializeField] private GameObject selectedTag;
        [SerializeField] private Sprite selectedSprite;
        [SerializeField] private Sprite unselectedSprite;
        [SerializeField] private Image itemIcon;
        [SerializeField] private Text itemName;
        [SerializeField] private Text itemDescription;
        [SerializeField] private GameObject priceRoot;
        [SerializeField] private Text itemPrice;
        [SerializeField] private Color enoughGoldColor;
        [SerializeField] private Color notEnoughGoldColor;
        [SerializeField] private GameObject soldOutTag;
        [SerializeField] private GameObject buyIndicator;

        /// <summary>
        /// Position assigned by the owner in Setup. It is sent back on hover or click and compared
        /// with currentSelectedIndex in SetEnable.
        /// </summary>
        private int _index;
        /// <summary>
        /// Starts false, so until SetEnable(true, ...) is called, selection changes apply the
        /// dimmed sold-out opacity values.
        /// </summary>
        private bool _isEnable;
        private TemporaryBonusType _bonusTypeEnum;
        private int _bonusLevel;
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
            // Only a sold-out entry changes opacity on selection. Selected gives outer alpha 1 and
            // image alpha 0.3; unselected gives 0.3 and 0.1. Enabled entries keep the full alpha
            // that SetEnable gave them.
            if (!_isEnable)
            {
                mainButtonAppearance.alpha = 1;
                // The button image needs its own CanvasGroup, which is looked up again on every
                // call.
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

        /// <summary>
        /// The bonus type and level are stored only to be read back through GetBonusType and
        /// GetBonusLevelIndex. The price arrives as preformatted text, and its colour is set
        /// separately by SetPriceColor.
        /// </summary>
        public void SetupButtonData(TemporaryBonusType bonusTypeEnum, Sprite itemSprite, string name,
            string description, string price, int bonusLevel)
        {
            _bonusTypeEnum = bonusTypeEnum;
            _bonusLevel = bonusLevel;
            itemIcon.sprite = itemSprite;
            itemName.text = name;
            itemDescription.text = description;
            itemPrice.text = price;
        }

        public void SetEnable(bool isEnable, int currentSelectedIndex)
        {
            _isEnable = isEnable;
            soldOutTag.SetActive(!isEnable);
            buyIndicator.SetActive(_isEnable);
            priceRoot.SetActive(isEnable);
            // A sold-out entry stays fully opaque only while it is the selected one, which matches
            // SetSelected. For example, with index 2 and currentSelectedIndex 2 the outer alpha is
            // 1; any other selection gives 0.3.
            if (!isEnable)
            {
                mainButtonImage.GetComponent<CanvasGroup>().alpha = 0.1f;
                mainButtonAppearance.alpha = currentSelectedIndex == _index ? 1f : 0.3f;
            }
            else
            {
                mainButtonImage.GetComponent<CanvasGroup>().alpha = 1f;
                mainButtonAppearance.alpha = 1;
            }
        }

        public void SetPriceColor(bool isEnoughGold)
        {
            itemPrice.color = isEnoughGold ? enoughGoldColor : notEnoughGoldColor;
        }

        public TemporaryBonusType GetBonusType()
        {
            return _bonusTypeEnum;
        }

        public int GetBonusLevelIndex()
        {
            return _bonusLevel;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Hover and click run the same selection, so the owner receives the same index either
            // way.
            _buttonOwner.SelectButtonWithIndex(_index);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            _buttonOwner.SelectButtonWithIndex(_index);
        }
    }
}
