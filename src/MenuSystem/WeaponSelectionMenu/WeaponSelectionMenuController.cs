/*
 * Builds one button per WeaponTypeEnum value and lets the player move a selection over them as a
 * grid, showing the selected weapon's name and description or a locked placeholder. A button's
 * position in the list is also the index used for skill details, unlock flags and the chosen start
 * weapon. Keyboard moves come from WeaponSelectionInputHandler through OnVertical and
 * OnHorizontal, and pointer moves come from the buttons through SelectButtonWithIndex. Confirming
 * an unlocked weapon stores it and opens stage selection; going back slides this menu away and
 * pops it from UIController's stack.
 */
using System;
using System.Collections.Generic;
using AudioSystem;
using DataManagerSystem;
using ItemSystem;
using MenuSystem.CharacterSelectionMenu;
using MenuSystem.StageSelectionMenu;
using SkillSystem;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace MenuSystem.WeaponSelectionMenu
{
    public class WeaponSelectionMenuController : MonoBehaviour, IButtonOwner
    {
        private ItemDataManager _itemManager;

        [Header("Root Object")]
        [SerializeField] private Transform buttonLayoutRoot;
        
        [Header("Submenus")]
        [SerializeField] private CharacterSelectionMenuController characterSelectionMenuController;

        [SerializeField] private StageSelectionMenuController stageSelectionMenuController;

        [Header("Appearance")]
        [SerializeField] private Text descriptionHeader;
        [SerializeField] private Text descriptionText;
        
        [Header("Buttons")]
        [SerializeField] private GameObject buttonPrefab;

        // program
        private WeaponSelectionInputHandler _inputHandler;
        private int _index;
        private List<SelectionButton> _allButtons = new List<SelectionButton>();

        private void Awake()
        {
            // Taken in Awake so the handler exists when Start passes this controller to it.
            _inputHandler = GetComponent<WeaponSelectionInputHandler>();
        }
        
        private void Start()
        {
            _inputHandler.Setup(this);
            _itemManager = ItemDataManager.Instance;
            
            int enumLength = Enum.GetValues(typeof(WeaponTypeEnum)).Length;
            for (int i = 0; i < enumLength; i++)
            {
                SkillDetailSciptableObject skillDetail = _itemManager.GetSkillDetail(i);
                GameObject newButton = Instantiate(buttonPrefab, buttonLayoutRoot);
                _allButtons.Add(newButton.GetComponent<SelectionButton>());
                // Registers index i and this controller as owner, so hover and click route to
                // SelectButtonWithIndex.
                _allButtons[i].GetComponent<ISelectable>().Setup(i, this);
                // Each listener captures its own newButton; a mouse click first runs that button's
                // OnPointerEnter with null event data, then the confirm step, and keyboard confirm
                // reaches the same listener through OnConfirmSelectedButton.
                _allButtons[i].GetComponent<Button>().onClick.AddListener(() =>
                {
                    newButton.GetComponent<SelectionButton>().OnPointerEnter(null);
                    OnClickSelectWeaponButton();
                });
                // The name comes from the first attribute entry, so each skill detail needs at
                // least one.
                _allButtons[i].SetAppearance(skillDetail.itemIcon, skillDetail.SkillAttributeList[0].DetailAttribute.Name);
                _allButtons[i].SetUnSelected();
            }

            // With _index still 0 this unselects and reselects button 0, giving a clean starting
            // highlight.
            ResetIndex();
        }

        private void UpdateIconState()
        {
            for (int i = 0; i < _allButtons.Count; i++)
            {
                // ConstantData.UnlockedWeapon needs at least one flag per button.
                _allButtons[i].SetState(ConstantData.UnlockedWeapon[i]);
            }
        }

        public void ShowDisplay()
        {
            UpdateIconState();
            UpdateDisplay();
            
            // Slides the menu to local y 0 over a time given as 10 frames at 30 fps and unlocks
            // input only when the slide ends.
            LeanTween.moveLocalY(gameObject, 0f, LeanTweenHelper.ConvertFrameToSeconds(10f, 30f))
                .setEaseOutQuint().setOnComplete(() => { UIController.instance.SetIsLockInput(false); });
        }

        private void Update()
        {
            if(UIController.instance.IsMenuInputLocked(UIType.WeaponSelection)) return;
            
            _inputHandler.HandleInput();
        }

        private void ResetIndex()
        {
            _allButtons[_index].GetComponent<ISelectable>().SetUnSelected();
            _index = 0;
            _allButtons[_index].GetComponent<ISelectable>().SetSelected();
        }

        public void SelectButtonWithIndex(int index)
        {
            // Selecting the already selected index does nothing, so there is no hover sound or
            // redraw.
            if(UIController.instance.IsMenuInputLocked(UIType.WeaponSelection) || _index == index) return;

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuHover);

            _allButtons[_index].GetComponent<ISelectable>().SetUnSelected();
            _index = index;
            _allButtons[_index].GetComponent<ISelectable>().SetSelected();

            UpdateDisplay();
        }

        public void UpdateDisplay()
        {
            DetailAttribute detailAttribute = _itemManager.GetSkillDetail(_index).SkillAttributeList[0].DetailAttribute;

            if (!ConstantData.UnlockedWeapon[_index])
            {
                descriptionHeader.text = "???";
                descriptionText.text = "This weapon is locked.";
                return;
            }

            descriptionHeader.text = detailAttribute.Name;
            descriptionText.text = detailAttribute.description;
        }

        public void OnHorizontal(int indexChange)
        {
            if (indexChange == -1)
            {
                // Blocks moves across a row edge. Example with a row width (constraintCount) of 3:
                // left from index 3 gives 2, and 2 % 3 equals 2, so it stops; right from index 2
                // gives 3, and 3 % 3 is 0, so it stops.
                if ((_index + indexChange) % buttonLayoutRoot.GetComponent<GridLayoutGroup>().constraintCount ==
                    (buttonLayoutRoot.GetComponent<GridLayoutGroup>().constraintCount - 1)) return;
            }
            else if (indexChange == 1)
            {
                if ((_index + indexChange) % buttonLayoutRoot.GetComponent<GridLayoutGroup>().constraintCount ==
                    0) return;
            }

            // The clamp covers a short last row: with 5 buttons, right from 4 gives 5, which is
            // clamped back to 4, and SelectButtonWithIndex ignores that.
            int allIndex = Math.Clamp(_index + indexChange, 0, _allButtons.Count - 1);
            SelectButtonWithIndex(allIndex);
        }

        public void OnVertical(int indexChange)
        {
            // Moves by one full row and drops a target outside the list. Example with row width 3
            // and 5 buttons: down from 1 reaches 4, while down from 2 would be 5 and is ignored.
            if (_index + (buttonLayoutRoot.GetComponent<GridLayoutGroup>().constraintCount * indexChange) > _allButtons.Count - 1
                || _index + (buttonLayoutRoot.GetComponent<GridLayoutGroup>().constraintCount * indexChange) < 0) return;

            int index = _index + (buttonLayoutRoot.GetComponent<GridLayoutGroup>().constraintCount * indexChange);
            SelectButtonWithIndex(index);
        }

        public void OnConfirmSelectedButton()
        {
            if(UIController.instance.IsMenuInputLocked(UIType.WeaponSelection)) return;
            
            // Invoking onClick sends keyboard confirm down the same path as a mouse click.
            _allButtons[_index].GetComponent<Button>().onClick.Invoke();
        }

        public void OnClickBackToCharacterSelectionButton()
        {
            if(UIController.instance.IsMenuInputLocked(UIType.WeaponSelection)) return;
            
            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuToCharacterSelection);
            
            // Input unlocks after the same 10-frame time as the fade-in of the character selection
            // menu.
            LeanTween.delayedCall(LeanTweenHelper.ConvertFrameToSeconds(10f, 30f), () => { UIController.instance.SetIsLockInput(false); });

            LeanTween.value(characterSelectionMenuController.gameObject, 0f, 1f, LeanTweenHelper.ConvertFrameToSeconds(10f, 30f)
                ).setOnUpdate((float alpha) =>
            {
                characterSelectionMenuController.GetComponent<CanvasGroup>().alpha = alpha;
            }).setEase(LeanTweenType.easeOutQuint);
            
            characterSelectionMenuController.UpdateDisplay(); 
            
            UIController.instance.CloseMenu();
            TeardownDisplay();
        }

        private void OnClickSelectWeaponButton()
        {
            if(UIController.instance.IsMenuInputLocked(UIType.WeaponSelection)) return;

            if (!ConstantData.UnlockedWeapon[_index])
            {
                Debug.Log("LOCKED");
                return;
            }

            UIController.instance.SetIsLockInput(true);
            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuToChapterSelection);
            // The cast relies on button index i lining up with SkillTypeEnum value i.
            ConstantData.StartWeapon = (SkillSystem.SkillTypeEnum) _index;
            
            // UIController has no table entry for StageSelection, so ShowMenu only pushes it on
            // the stack and the stage menu is shown directly on the next line.
            UIController.instance.ShowMenu(UIType.StageSelection);
            stageSelectionMenuController.ShowDisplay();
            
            float time = LeanTweenHelper.ConvertFrameToSeconds(10f, 30f);
            // This menu only fades out and stays in place, still on the stack beneath stage
            // selection.
            LeanTween.value(gameObject, 1f, 0f, time)
                .setOnUpdate((float alpha) =>
                {
                    gameObject.GetComponent<CanvasGroup>().alpha = alpha;
                }).setEase(LeanTweenType.easeInOutQuint);
        }

        public void ResetPosition()
        {
            // A zero-duration move jumps straight to local y -1016, the same resting place
            // TeardownDisplay slides to, and restores full opacity on the character selection
            // menu.
            LeanTween.moveLocalY(gameObject, -1016f, 0f).setEase(LeanTweenType.easeInOutQuint);
            characterSelectionMenuController.GetComponent<CanvasGroup>().alpha = 1;
        }

        private void TeardownDisplay()
        {
            // Input stays locked until the slide to -1016 completes; OnMenuClosed then unlocks it,
            // which also lets UIController open a queued menu.
            UIController.instance.SetIsLockInput(true);
            
            LeanTween.delayedCall(.1f, () =>
            {
                InputSystem.InputMapper.Instance.ForceAxisUp();
            });
            
            float t = LeanTweenHelper.ConvertFrameToSeconds(10f, 30f);
            LeanTween.moveLocalY(gameObject, -1016f, t).setEase(LeanTweenType.easeInOutQuint).setOnComplete(() =>
            {
                UIController.instance.OnMenuClosed();
            });
            characterSelectionMenuController.GetComponent<CanvasGroup>().alpha = 1;
        }
    }
}
