/*
 * A text option row that joins the options menu's navigation list. SetSelected and SetUnSelected
 * switch its text between the two serialized colours. Pointer hover and click both report the
 * index given in Setup to the owning IButtonOwner, so Setup must run before any pointer event
 * reaches it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MenuSystem.OptionMenu
{
    public class OptionsElement : MonoBehaviour, ISelectable, IPointerEnterHandler, IPointerClickHandler
    {
        [SerializeField]
        private Text targetText;

        [Header("Color")]
        [SerializeField]
        private Color selectedColor;

        [SerializeField]
        private Color unselectedColor;

        private int _index;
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
            targetText.color = selectedColor;
        }

        public void SetUnSelected()
        {
            targetText.color = unselectedColor;
        }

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
