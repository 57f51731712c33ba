/*
 * Fills one selectable list entry with an icon, name, description and item index, and reports
 * pointer hover or click to its owner using the position index given in Setup, which must run
 * before any pointer event arrives. The owner drives highlighting back through SetSelected and
 * SetUnSelected, which only toggle the highlight object.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utilities;

namespace MenuSystem.ItemSelectionMenu
{
    public class ItemSelectionPathController : MonoBehaviour, ISelectable, IPointerEnterHandler, IPointerClickHandler
    {
        [SerializeField]
        private GameObject selectedObject;
        [SerializeField]
        private Image skillIcon;
        [SerializeField]
        private Text skillName;
        [SerializeField]
        private Text skillDescription;

        /// <summary>
        /// Item index from SetAppearance, read back by GetItemIndex; it is separate from _index,
        /// the list position used for owner callbacks.
        /// </summary>
        private int _itemIndex;
        private int _index;

        private IButtonOwner _buttonOwner;

        public void SetAppearance(Sprite sprite, string targetName, string description, int itemIndex)
        {
            skillIcon.sprite = sprite;
            skillName.text = targetName;
            skillDescription.text = description;
            _itemIndex = itemIndex;
        }

        public int GetItemIndex()
        {
            return _itemIndex;
        }

        public void OnClick()
        {
            // Takes the seventh Image returned by GetComponentsInChildren, so the result depends
            // on the child hierarchy order; fewer than seven Images throws.
            var button = gameObject.transform.GetComponentsInChildren<Image>()[6];

            // Resets the image to opaque white, then fades its alpha to zero over 77 frames at 30
            // fps, ignoring time scale so it runs even with time scale at zero.
            button.color = Color.white;
            LeanTween.alpha((RectTransform)button.transform, 0f, LeanTweenHelper.ConvertFrameToSeconds(frames: 77, fps:30)).setIgnoreTimeScale(true);
        }

        public GameObject GameObject()
        {
            return gameObject;
        }

        public void Setup(int index, IButtonOwner buttonOwner)
        {
            _buttonOwner = buttonOwner;
            _index = index;
        }

        public void SetSelected()
        {
            selectedObject.SetActive(true);
        }

        public void SetUnSelected()
        {
            selectedObject.SetActive(false);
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
