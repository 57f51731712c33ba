/*
 * Drives one row in the temple's corruption list. SetupData picks the corruption type, SetupEvent
 * wires the decrease and increase buttons to the caller's actions, and UpdateDescription reads the
 * description from ItemDataManager and the current level from ConstantData. Selection recolours
 * the texts and changes the opacity of the input controls. Hover and click report the row's index
 * back to the owner.
 */
using DataManagerSystem;
using ItemSystem.CorruptionSystem;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities;

namespace MenuSystem.BuildingHub.Temple
{
    public class CorruptionAdjusterController : MonoBehaviour, ISelectable, IPointerEnterHandler, IPointerClickHandler
    {
        [SerializeField] private GameObject selectedObject;
        [SerializeField] private CanvasGroup inputCanvasGroup;
        [SerializeField] private Text corruptionDescription;
        [SerializeField] private Text corruptionValue;
        [SerializeField] private Button decreaseButton;
        [SerializeField] private Button increaseButton;
        [SerializeField] private Color selectedColor;
        [SerializeField] private Color unselectedColor;

        private int _index;
        private CorruptionTypeEnum _corruptionTypeEnum;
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

        public void UpdateDescription()
        {
            CorruptionDataScriptableObject corruptionData = ItemDataManager.Instance.GetCorruptionDetail(_corruptionTypeEnum);

            corruptionDescription.text = corruptionData.GetCorruptionDescription();
            // The level is read by the enum's integer value, so the order of CorruptionLevels must
            // follow CorruptionTypeEnum.
            int value = ConstantData.CorruptionLevels[(int)_corruptionTypeEnum];
            // Levels run from 0 to max minus 1, and the top level shows "MAX". For example, with a
            // max level of 4, level 3 shows "MAX" and level 2 shows "2".
            corruptionValue.text = (corruptionData.GetMaxCorruptionLevel() - 1) 
                    == ConstantData.CorruptionLevels[(int)_corruptionTypeEnum]
                ? "MAX":value.ToString();
        }
        
        /// <summary>
        /// Must run before UpdateDescription; until then the type is the enum's default value.
        /// </summary>
        public void SetupData(CorruptionTypeEnum corruptionTypeEnum)
        {
            _corruptionTypeEnum = corruptionTypeEnum;
        }

        public void SetupEvent(UnityAction onClickDecrease, UnityAction onClickIncrease)
        {
            // Listeners accumulate, so calling SetupEvent again makes each click invoke both the
            // old and the new actions.
            decreaseButton.onClick.AddListener(onClickDecrease);
            increaseButton.onClick.AddListener(onClickIncrease);
        }
        
        
        public void SetSelected()
        {
            corruptionDescription.color = selectedColor;
            corruptionValue.color = selectedColor;

            selectedObject.SetActive(true);
            inputCanvasGroup.alpha = 1;
        }
				
        public void SetUnSelected()
        {
            corruptionDescription.color = unselectedColor;
            corruptionValue.color = unselectedColor;
            
            selectedObject.SetActive(false);
            // Unselected rows keep their buttons visible but dim them to 0.4.
            inputCanvasGroup.alpha = 0.4f;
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
