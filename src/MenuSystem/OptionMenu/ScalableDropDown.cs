/*
 * Resizes a UGUI Dropdown's pop-up parts to match the height of the closed control, and makes its
 * item label use the same font, size and colour as the main label. _dropdown is only set in Awake,
 * so Setup must be called after Awake, and again whenever the number of options changes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MenuSystem.OptionMenu
{
    public class ScalableDropDown : MonoBehaviour
    {
        [SerializeField]
        private RectTransform dropDownContent;

        [SerializeField]
        private RectTransform dropDownItem;

        [SerializeField]
        private Text dropDownItemLabel;

        [SerializeField]
        private Text dropDownLabel;

        private Dropdown _dropdown;

        private void Awake()
        {
            _dropdown = GetComponent<Dropdown>();
        }

        /// <summary>
        /// A Method to scale drop down parents and item to make the behave like normal UI Element.
        /// </summary>
        public void Setup()
        {
            float sizeY = _dropdown.GetComponent<RectTransform>().sizeDelta.y;

            // Makes the template tall enough to show every option at once: a 40-unit control with
            // 5 options gets a 200-unit template.
            _dropdown.template.sizeDelta = new Vector2(_dropdown.template.sizeDelta.x, sizeY * _dropdown.options.Count);
            dropDownContent.sizeDelta = new Vector2(dropDownContent.sizeDelta.x, sizeY);
            dropDownItem.sizeDelta = new Vector2(dropDownItem.sizeDelta.x, sizeY);
            dropDownItemLabel.fontSize = dropDownLabel.fontSize;
            dropDownItemLabel.font = dropDownLabel.font;
            dropDownItemLabel.color = dropDownLabel.color;
        }
    }
}
