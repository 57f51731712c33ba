/*
 * A single character button that shows a character's icon and name and switches between locked and
 * unlocked looks and between a highlighted and a grayed-out look. Its owner calls Setup to give it
 * an index and then drives its appearance. When the pointer enters it, the button reports that
 * index back to the owner, which decides whether to change the selection.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MenuSystem.CharacterSelectionMenu
{
    public class SelectionButton : MonoBehaviour, ISelectable, IPointerEnterHandler
    {
        private IButtonOwner _buttonOwner;
        private int _index;

        [Header("Text color")]
        [SerializeField] private Color titleTextSelectedColor;
        [SerializeField] private Color titleTextUnselectedColor;

        [Header("Material")]
        [SerializeField] private Material grayscaleMat;

        [Header("Elements")]
        [SerializeField] private GameObject selectionBorder;
        [SerializeField] private Image iconBackground;

        [SerializeField] private Image icon;
        [SerializeField] private Text titleText;
        [SerializeField] private GameObject questionMark;

        public GameObject GameObject()
        {
            return gameObject;
        }

        /// <summary>
        /// Must run before any pointer event, since OnPointerEnter calls through _buttonOwner.
        /// </summary>
        public void Setup(int index, IButtonOwner buttonOwner)
        {
            _index = index;
            _buttonOwner = buttonOwner;
        }

        public void SetAppearance(Sprite iconImage, string titleName)
        {
            icon.sprite = iconImage;
            titleText.text = titleName;
        }

        /// <summary>
        /// A locked button hides its icon and name and shows the question mark on a gray
        /// background.
        /// </summary>
        public void SetState(bool isUnlock)
        {
            iconBackground.color = isUnlock ? Color.white : Color.gray;
            icon.gameObject.SetActive(isUnlock);
            titleText.gameObject.SetActive(isUnlock);
            questionMark.SetActive(!isUnlock);
        }

        public void SetSelected()
        {
            selectionBorder.SetActive(true);
            // Clearing the material makes each Image fall back to its default, undoing the
            // grayscale set by SetUnSelected.
            iconBackground.material = null;
            icon.material = null;
            titleText.color = titleTextSelectedColor;
        }

        public void SetUnSelected()
        {
            selectionBorder.SetActive(false);
            iconBackground.material = grayscaleMat;
            icon.material = grayscaleMat;
            titleText.color = titleTextUnselectedColor;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // The character selection controller ignores this while menu input is locked or when
            // this index is already selected.
            _buttonOwner.SelectButtonWithIndex(_index);
        }
    }
}
