/*
 * Shows a button's selected state by changing one Image's color and sprite, and reports pointer
 * hover and click to an owner by index. Setup must run before any pointer event, since both
 * handlers call the stored owner.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MenuSystem
{
    public class CustomizableButton : MonoBehaviour, ISelectable, IPointerEnterHandler, IPointerClickHandler
    {
        [SerializeField] private Image targetSprite;

        [Header("Color")] [SerializeField] private Color selectedColor;
        [SerializeField] private Color unselectedColor;

        [Header("Sprite")] [SerializeField] private Sprite selectedSprite;
        [SerializeField] private Sprite unselectedSprite;

        // program
        private int _index;
        private IButtonOwner _buttonOwner;

        public GameObject GameObject() => gameObject;

        public void Setup(int index, IButtonOwner buttonOwner)
        {
            _index = index;
            _buttonOwner = buttonOwner;
        }

        public void SetSelected()
        {
            // Each swap runs only when its selected and unselected values differ, so setting both
            // colors (or both sprites) equal leaves the Image's own value untouched.
            if (selectedColor != unselectedColor)
                targetSprite.color = selectedColor;

            if (selectedSprite != unselectedSprite) targetSprite.sprite = selectedSprite;
        }

        public void SetUnSelected()
        {
            if (selectedColor != unselectedColor)
                targetSprite.color = unselectedColor;

            if (selectedSprite != unselectedSprite) targetSprite.sprite = unselectedSprite;
        }

        /// <summary>
        /// Hover and click both request selection of the same index; the owner decides whether
        /// anything changes.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            _buttonOwner.SelectButtonWithIndex(_index);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            _buttonOwner.SelectButtonWithIndex(_index);
        }
    }
}
