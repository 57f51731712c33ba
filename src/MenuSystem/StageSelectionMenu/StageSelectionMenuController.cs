/*
 * Runs the stage-selection grid. Start builds one button per StageEnum value, and input polled
 * through StageSelectionInputHandler, pointer hover and button clicks all lead to
 * SelectButtonWithIndex, which moves the highlight in _index and refreshes the description.
 * Confirming a stage marked unlocked in ConstantData.UnlockedStage stores it in
 * ConstantData.StageIndex and moves to gameplay; going back fades the weapon-selection menu in.
 * Both exits go through TeardownDisplay, which locks input and slides the panel away.
 */
using System.Collections.Generic;
using AudioSystem;
using FactorySystem;
using InputSystem;
using MenuSystem.CharacterSelectionMenu;
using MenuSystem.WeaponSelectionMenu;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace MenuSystem.StageSelectionMenu
{
    public class StageSelectionMenuController : MonoBehaviour, IButtonOwner
    {
        [Header("Root Object")]
        [SerializeField]
        private Transform buttonLayoutRoot;
        
        [Header("Submenus")]
        [SerializeField]
        private WeaponSelectionMenuController weaponSelectionMenuController;
        
        [Header("Appearance")]
        [SerializeField]
        private Text descriptionHeader;
        [SerializeField]
        private Text descriptionText;

        [Header("Buttons")]
        [SerializeField]
        private GameObject buttonPrefab;
        
        /// <summary>
        /// A button's position in this list is also the stage index passed to GetStageData and the
        /// index into ConstantData.UnlockedStage.
        /// </summary>
        private List<SelectionButton> _allButtons = new List<SelectionButton>();
        private StageSelectionInputHandler _inputHandler;
        private int _index;

        private void Awake()
        {
            // StageSelectionInputHandler must be on the same GameObject, or Start fails when it
            // calls Setup.
            _inputHandler = GetComponent<StageSelectionInputHandler>();
        }

        private void Start()
        {
            _inputHandler.Setup(this);
            
            // Buttons are added in order to an empty list, so _allButtons[i] is always the button
            // just created.
            for (int i = 0; i < System.Enum.GetValues(typeof(StageEnum)).Length; i++)
            {
                var stage = FactoryController.instance.GetStageData(i);
                
                var newButton =  Instantiate(buttonPrefab, buttonLayoutRoot);
                _allButtons.Add(newButton.GetComponent<SelectionButton>());
                
                // Setup necessary data and button event
                _allButtons[i].GetComponent<ISelectable>().Setup(i, this);
                // newButton is declared inside the loop body, so each listener captures its own
                // button. OnConfirmSelectedButton runs this same listener.
                _allButtons[i].GetComponent<Button>().onClick.AddListener(() =>
                {
                    newButton.GetComponent<SelectionButton>().OnPointerEnter(null);
                    OnClickSelectStageButton();
                });
                
                // Setup Appearance
                _allButtons[i].SetAppearance(stage.mapBestiarySprite, stage.mapName);
                _allButtons[i].SetUnSelected();
            }
            
            ResetIndex();
        }

        private void UpdateIconState()
        {
            for (int i = 0; i < _allButtons.Count; i++)
            {
                // ConstantData.UnlockedStage needs at least as many entries as there are buttons.
                _allButtons[i].SetState(ConstantData.UnlockedStage[i]);
            }
        }

        public void ShowDisplay()
        {
            UpdateIconState();
            UpdateDisplay();
            // Input stays locked until the slide-in completes, and only the completion callback
            // releases it.
            LeanTween.moveLocalY(gameObject, 0f, LeanTweenHelper.ConvertFrameToSeconds(10f, 30f)).setEaseOutQuint().setOnComplete(() =>
            {
                UIController.instance.SetIsLockInput(false);
            });
        }

        private void Update()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.StageSelection))
                return;
            
            _inputHandler.HandleInput();
        }

        private void ResetIndex()
        {
            // Needs at least one button. On the first call _index is already 0, so the same button
            // is unselected and then selected.
            _allButtons[_index].GetComponent<ISelectable>().SetUnSelected();
            _index = 0;
            _allButtons[_index].GetComponent<ISelectable>().SetSelected();
        }

        public void SelectButtonWithIndex(int index)
        {
            // Choosing the current index does nothing, so hovering the highlighted button plays no
            // sound and does not restart its animation.
            if (UIController.instance.IsMenuInputLocked(UIType.StageSelection) || _index == index)
                return;
            
            SingletonMonoBehaviour<AudioController>.Instance.PlayOneShotSfx(Globals.SfxMenuHover);
            _allButtons[_index].GetComponent<ISelectable>().SetUnSelected();
            _index = index;
            _allButtons[_index].GetComponent<ISelectable>().SetSelected();
            UpdateDisplay();
        }

        private void UpdateDisplay()
        {
            // A locked stage shows placeholder text, and its stage data is not read.
            if (!ConstantData.UnlockedStage[_index])
            {
                descriptionHeader.text = "???";
                descriptionText.text = "This stage is locked.";
                return;
            }
            
            var stage = FactoryController.instance.GetStageData(_index);
            descriptionHeader.text = stage.mapName;
            descriptionText.text = stage.mapDescription;
        }

        public void OnHorizontal(int indexChange)
        {
            int index;
            // Treats constraintCount as the column count. With 3 columns, moving left from index 3
            // gives 2 % 3 == 2 and is blocked, and moving right from 2 gives 3 % 3 == 0 and is
            // blocked, so the highlight never wraps rows. From 0, (-1) % 3 is -1 in C#, so the
            // clamp gives 0, which SelectButtonWithIndex ignores.
            if (indexChange == -1 && (_index + indexChange) % buttonLayoutRoot.GetComponent<GridLayoutGroup>().constraintCount == buttonLayoutRoot.GetComponent<GridLayoutGroup>().constraintCount - 1)
                return;
            
            if (indexChange == 1 && (_index + indexChange) % buttonLayoutRoot.GetComponent<GridLayoutGroup>().constraintCount == 0)
                return;
            
            index = System.Math.Clamp(_index + indexChange, 0, _allButtons.Count - 1);
            SelectButtonWithIndex(index);
        }

        public void OnVertical(int indexChange)
        {
            // A one-row move is refused if it leaves the list. With 3 columns and 7 buttons,
            // moving down from index 5 gives 8 and is ignored.
            if (_index + buttonLayoutRoot.GetComponent<GridLayoutGroup>().constraintCount * indexChange > _allButtons.Count - 1 ||
                _index + buttonLayoutRoot.GetComponent<GridLayoutGroup>().constraintCount * indexChange < 0)
                return;
            
            var index = _index + buttonLayoutRoot.GetComponent<GridLayoutGroup>().constraintCount * indexChange;
            SelectButtonWithIndex(index);
        }

        public void OnConfirmSelectedButton()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.StageSelection))
                return;
            
            _allButtons[_index].GetComponent<Button>().onClick.Invoke();
        }

        public void OnClickBackToWeaponSelectionButton()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.StageSelection))
                return;
            
            SingletonMonoBehaviour<AudioController>.Instance.PlayOneShotSfx(Globals.SfxMenuToCharacterSelection);
            // This call is scheduled before TeardownDisplay locks input below, but it fires only
            // after the delay, so input stays locked until then.
            LeanTween.delayedCall(LeanTweenHelper.ConvertFrameToSeconds(10f, 30f), () =>
            {
                UIController.instance.SetIsLockInput(false);
            });
            LeanTween.value(0f, 1f, LeanTweenHelper.ConvertFrameToSeconds(10f, 30f)).setOnUpdate((float alpha) =>
            {
                weaponSelectionMenuController.GetComponent<CanvasGroup>().alpha = alpha;
            }).setEase(LeanTweenType.easeOutQuint);
            weaponSelectionMenuController.UpdateDisplay();
            UIController.instance.CloseMenu();
            TeardownDisplay();
        }

        private void OnClickSelectStageButton()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.StageSelection))
                return;
            
            if (ConstantData.UnlockedStage[_index])
            {
                ConstantData.StageIndex = _index;
                SingletonMonoBehaviour<AudioController>.Instance.PlayOneShotSfx(Globals.SfxMenuToGamePlay);
                UIController.instance.ClearAllOpenMenu();
                UIController.instance.GetGameStateController().GoToGameplayState();
                TeardownDisplay();
                weaponSelectionMenuController.ResetPosition();
            }
            else
            {
                Debug.Log("LOCKED");
            }
        }
        
        private void TeardownDisplay()
        {
            UIController.instance.SetIsLockInput(true);
            LeanTween.delayedCall(0.1f, () =>
            {
                SingletonMonoBehaviour<InputMapper>.Instance.ForceAxisUp();
            });
            var delayTime = LeanTweenHelper.ConvertFrameToSeconds(10f, 30f);
            // UIController.OnMenuClosed runs only once the panel has finished sliding to local Y
            // -1016.
            LeanTween.moveLocalY(gameObject, -1016, delayTime).setEase(LeanTweenType.easeInOutQuint).setOnComplete(() =>
            {
                UIController.instance.OnMenuClosed();
            });
            // Sets the weapon menu to full opacity at once, also on the path to gameplay, where no
            // fade runs.
            weaponSelectionMenuController.GetComponent<CanvasGroup>().alpha = 1f;
        }
    }
}
