/*
 * Keeps one scene-wide instance that tracks open menus as a stack of UIType values, maps each type
 * to a menu controller, and forwards HUD and option requests to their sub-controllers. ShowMenu
 * pushes a type and shows its controller, CloseMenu tears down and pops the top, and only the top
 * menu passes IsMenuInputLocked. During gameplay, item-selection and chest menus requested while
 * another menu covers the HUD wait in a FIFO queue. Releasing the input lock with
 * SetIsLockInput(false) runs CheckQueMenu, which opens the next queued menu once the HUD is on top
 * again. Setup must supply the game-state controller before GetGameStateController is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ChestSystem;
using GameStateSystem;
using ItemSystem;
using MenuSystem.BuildingHub;
using MenuSystem.Bestiary;
using MenuSystem.CreditsMenu;
using MenuSystem.GameplayMenu;
using MenuSystem.MainMenu;
using MenuSystem.OptionMenu;
using MenuSystem.PauseSystem;
using MenuSystem.PrepareScreen;
using MenuSystem.SummaryScreen;
using MenuSystem.Bestiary.Tutorial_Bestiary;
using SaveSystem;
using UnityEngine;
using UnityEngine.Events;
using Utilities;
using MenuSystem.ConfirmDialogSystem;

namespace MenuSystem
{
    public class UIController : MonoBehaviour
    {
        [Header("Main menu group")]
        [SerializeField] private MainMenuController mainMenuController;
        [SerializeField] private BuildingHubController buildingHubController;
        [SerializeField] private TownHallController townHallController;
        [SerializeField] private BlacksmithController blacksmithController;
        [SerializeField] private MarketplaceController marketplaceController;
        [SerializeField] private TempleController templeController;
        [SerializeField] private TavernController tavernController;
        [SerializeField] private WindmillController windmillController;
        [SerializeField] private BestiaryMenuController bestiaryMenuController;
        [SerializeField] private OptionMenuController optionMenuController;
        [SerializeField] private CreditsMenuController creditsMenuController;
        [SerializeField] private TutorialMenuController tutorialMenuController;

        [Header("Gameplay UI group")]
        [SerializeField] private PrepareScreenController prepareScreenController;
        [SerializeField] private GameplayHUDController gameplayHUDController;
        [SerializeField] private ItemSelectionController itemSelectionController;
        [SerializeField] private ChestOpenMenuController chestOpenMenuController;
        [SerializeField] private PauseMenuController pauseMenuController;

        [Header("Game Over UI group")]
        [SerializeField] private SummaryScreenController summaryScreenController;

        [Header("Utilities UI")]
        [SerializeField] private ConfirmDialogController confirmDialogController;
        [SerializeField] private OKDialogController okDialogController;
        [SerializeField] private SaveUIDisplay saveUIDisplay;

        /// <summary>
        /// Scene-wide access point assigned in Awake; other menus call UIController.instance
        /// directly.
        /// </summary>
        public static UIController instance;

        private GameStateController _gameStateController;

        // menu order
        private IMenuUI[] _currentMenuUIList = new IMenuUI[Enum.GetValues(typeof(UIType)).Length];
        [SerializeField] private List<UiQueueStruct> uiQueueDebug;
        /// <summary>
        /// Pending menus as type plus animation flag, opened in arrival order by OpenQueueMenu.
        /// </summary>
        [SerializeField] private Queue<UiQueueStruct> _uiTypesQueue = new Queue<UiQueueStruct>();
        private float _delayQueueMenu = .5f;
        private int _delayQueueMenuLeanTweenId;
        /// <summary>
        /// Global input lock; while set, IsMenuInputLocked reports every menu as locked and queued
        /// menus keep waiting.
        /// </summary>
        private bool _isLockInput;
        /// <summary>
        /// Stack of open menu types with the top at the end; GetCurrentUIType reads the last entry.
        /// </summary>
        [SerializeField] private List<UIType> _currentOpenMenuList = new List<UIType>();

        private void Awake()
        {
            // A second instance destroys only its own component and leaves the first one as
            // instance.
            if (instance != null && instance != this)
            {
                Destroy(this);
            }
            else
            {
                instance = this;
            }
            
            SetupListUI();
        }

        /// <summary>
        /// Fills the array sized to the number of UIType values, indexed by each enum's integer
        /// value. Types not assigned here, such as WeaponSelection and StageSelection, stay null,
        /// so ShowMenu only records them on the stack and their own controllers must show
        /// themselves.
        /// </summary>
        private void SetupListUI()
        {
            _currentMenuUIList[(int)UIType.MainMenu] = mainMenuController;
            _currentMenuUIList[(int)UIType.BuildingHub] = buildingHubController;
            _currentMenuUIList[(int)UIType.TownHall] = townHallController;
            _currentMenuUIList[(int)UIType.Blacksmith] = blacksmithController;
            _currentMenuUIList[(int)UIType.Marketplace] = marketplaceController;
            _currentMenuUIList[(int)UIType.Temple] = templeController;
            _currentMenuUIList[(int)UIType.Tavern] = tavernController;
            _currentMenuUIList[(int)UIType.Windmill] = windmillController;
            _currentMenuUIList[(int)UIType.Bestiary] = bestiaryMenuController;
            _currentMenuUIList[(int)UIType.Option] = optionMenuController;
            _currentMenuUIList[(int)UIType.Prepare] = prepareScreenController;
            _currentMenuUIList[(int)UIType.GameplayHUD] = gameplayHUDController;
            _currentMenuUIList[(int)UIType.ItemSelection] = itemSelectionController;
            _currentMenuUIList[(int)UIType.ChestOpenMenu] = chestOpenMenuController;
            _currentMenuUIList[(int)UIType.PauseMenu] = pauseMenuController;
            _currentMenuUIList[(int)UIType.SummaryScreen] = summaryScreenController;
            _currentMenuUIList[(int)UIType.Confirmation] = confirmDialogController;
            _currentMenuUIList[(int)UIType.OK] = okDialogController;
            _currentMenuUIList[(int)UIType.Credits] = creditsMenuController;
            _currentMenuUIList[(int)UIType.Tutorial] = tutorialMenuController;
        }

        public void Setup(GameStateController gameStateController)
        {
            _gameStateController = gameStateController;
        }

        public GameStateController GetGameStateController()
        {
            return _gameStateController;
        }

        public void UpdateBuildingSprite(BuildingHub.BuildingTypeEnum buildingTypeEnum)
        {
            buildingHubController.UpdateBuildingSprite(buildingTypeEnum);
        }

        public UIType GetCurrentUIType()
        {
            // Last throws when the stack is empty, so callers must make sure a menu is open;
            // CheckQueMenu and IsMenuInputLocked test the count first.
            return _currentOpenMenuList.Last();
        }

        public void SetCurrentMainMenu(UIType uiType, bool isPlayAnimation = true)
        {
            // Locks input before replacing everything, so the new menu's own code has to unlock
            // it, for example when its show animation ends.
            SetIsLockInput(true);

            // Empties the stack and the pending queue before the new base menu opens.
            ClearAllOpenMenu();

            ShowMenu(uiType, isPlayAnimation);
        }

        public void ShowMenu(UIType uiType, bool isPlayAnimation = true)
        {
            // Example: in gameplay with HUD then ItemSelection on the stack, a ChestOpenMenu
            // request is queued instead of stacked and a PauseMenu request is dropped; with only
            // the HUD on top, either request is pushed and shown directly.
            if (ConstantData.currentGameState == GameState.GameplayState)
            {
                if (_currentOpenMenuList.Count > 0 && GetCurrentUIType() != UIType.GameplayHUD)
                {
                    switch (uiType)
                    {
                        case UIType.ItemSelection:
                        case UIType.ChestOpenMenu:
                            QueueMenu(uiType, isPlayAnimation);
                            return;
                        case UIType.PauseMenu:
                            return;
                    }
                }
            }
            
            _currentOpenMenuList.Add(uiType);

            // Null entries are skipped, leaving only the stack entry.
            _currentMenuUIList[(int)uiType]?.ShowDisplay(isPlayAnimation);
        }

        public void CloseMenu()
        {
            // Tears down the top menu and pops it, throwing if nothing is open; input is not
            // unlocked here, the closing menu calls OnMenuClosed itself, as WeaponSelection's
            // teardown does when its slide ends.
            _currentMenuUIList[(int)GetCurrentUIType()]?.TeardownDisplay();

            _currentOpenMenuList.RemoveAt(_currentOpenMenuList.Count - 1);
        }

        public void OnMenuClosed()
        {
            SetIsLockInput(false);
        }

        public void CheckQueMenu()
        {
           
            if (ConstantData.currentGameState != GameState.GameplayState) return;
            if (_currentOpenMenuList.Count == 0) return;
            
          
            // Queued menus open only on top of the bare HUD while input is free; each call opens
            // at most one, and the next waits for a later unlock.
            if (_currentOpenMenuList.Last() == UIType.GameplayHUD && !_isLockInput && IsHaveQueueMenu())
            {
                OpenQueueMenu();
            }
        }

        public bool GetIsLockInput() => _isLockInput;

        public void SetIsLockInput(bool isLockInput)
        {
            _isLockInput = isLockInput;
            
            // Unlocking is the trigger that drains the queue, one menu at a time.
            if(!_isLockInput)CheckQueMenu();
        }

        public bool IsMenuInputLocked(UIType uiType)
        {
            // With no menu open every type counts as locked, which also keeps GetCurrentUIType
            // from running on an empty stack.
            if (_currentOpenMenuList.Count <= 0) return true;
            
            return uiType != GetCurrentUIType() || _isLockInput;
        }

        private void SetDurationUnlockInput(float duration, bool isIgnoreTimeScale = false)
        {
            // With isIgnoreTimeScale true the delay keeps running while Time.timeScale is 0, as in
            // a paused game.
            LeanTween.delayedCall(duration, () => { SetIsLockInput(false); }).setIgnoreTimeScale(isIgnoreTimeScale);
        }

        /// <summary>
        /// Locks now and unlocks after the duration; the unlock also runs CheckQueMenu.
        /// </summary>
        public void SetLockInputDuration(float duration = 0.1f, bool isIgnoreTimeScale = false)
        {
            SetIsLockInput(true);
            SetDurationUnlockInput(duration, isIgnoreTimeScale);
        }

        public void QueueMenu(UIType uiType, bool isPlayStartAnimation)
        {
            // The animation flag is stored so the menu opens later exactly as it was requested.
            _uiTypesQueue.Enqueue(new UiQueueStruct()
            {
                uiType = uiType,
                isPlayStartAnimation = isPlayStartAnimation
            });
        }

        private bool IsHaveQueueMenu() => _uiTypesQueue.Count > 0;

        private void OpenQueueMenu()
        {
            UiQueueStruct queueStruct = _uiTypesQueue.Dequeue();

            ShowMenu(queueStruct.uiType, queueStruct.isPlayStartAnimation);
        }

        /// <summary>
        /// The methods from here to ShowSaveDisplay only pass calls on to the matching
        /// sub-controller and keep no state of their own.
        /// </summary>
        public float GetBGMVolume()
        {
            return optionMenuController.GetBGMVolume();
        }

        public float GetSFXVolume()
        {
            return optionMenuController.GetSFXVolume();
        }

        public void SetCurrentInteractChest(ChestDetector chest)
        {
            chestOpenMenuController.SetCurrentInteractChest(chest);
        }

        public void SetPlayerCharacterImage(Sprite playerCharacterSprite)
        {
            gameplayHUDController.SetPlayerCharacterImage(playerCharacterSprite);
        }

        public void SetPlayerWeaponImage(Sprite weaponImage)
        {
            gameplayHUDController.SetPlayerWeaponImage(weaponImage);
        }

        public void UpdateResource()
        {
            gameplayHUDController.SetResource();
        }

        public void ClearAllSkillIcon()
        {
            gameplayHUDController.ClearAllSkillIcon();
        }

        public void AddNewSkillIcon(Sprite skillSprite)
        {
            gameplayHUDController.AddNewSkillIcon(skillSprite);
        }

        public void UpdateTime(float seconds)
        {
            gameplayHUDController.UpdateTime(seconds);
        }

        public void UpdateEXPBar(float valueToShow, bool isRequiredToUpdateLevel, int currentLevel)
        {
            gameplayHUDController.SetExpBar(valueToShow, isRequiredToUpdateLevel, currentLevel);
        }

        public void UpdateHealthBar(float valueToShow)
        {
            gameplayHUDController.SetHealthBar(valueToShow);
        }

        public void UpdateBossHealthBar(float valueToShow)
        {
            gameplayHUDController.SetBossHealthBar(valueToShow);
        }

        public void StartCountdownBoss(float currentTime, BossEntityEnum bossEntityEnum)
        {
            gameplayHUDController.StartBossCountdown(currentTime, bossEntityEnum);
        }

        public void StopCountdown()
        {
            gameplayHUDController.StopCountdown();
        }

        public void DisableBossHealthBar()
        {
            gameplayHUDController.StopWarningSign();
        }

        public void SetBurstBar(float value)
        {
            gameplayHUDController.SetBurstBar(value);
        }

        /// <summary>
        /// The platform goes to both the HUD and the tutorial menu.
        /// </summary>
        public void SetPlatform(Platform platform)
        {
            gameplayHUDController.SetPlatform(platform);

            tutorialMenuController.SetPlatform(platform);
        }

        public void ShowTutorial(TutorialEnum tutorialEnum, bool isRequiredClose)
        {
            gameplayHUDController.ShowTutorial(tutorialEnum, isRequiredClose);
        }

        public void CloseTutorial(TutorialEnum tutorialEnum)
        {
            gameplayHUDController.CloseTutorial(tutorialEnum);
        }

        public void UpdateBuildingResourceDisplay()
        {
            buildingHubController.UpdateResourceDisplay();
        }

        /// <summary>
        /// The Confirmation entry of the menu table is this same confirm dialog controller, so
        /// ShowMenu(UIType.Confirmation) displays the dialog configured here.
        /// </summary>
        public void SetupConfirmEvent(UnityAction confirmEvent, UnityAction cancelEvent,
            string displayText, bool isRequiredPlayCloseAnimation = true, bool isRequiredToCloseMenu = true)
        {
            confirmDialogController.SetupButtonEvent(confirmEvent, cancelEvent
                , displayText, isRequiredPlayCloseAnimation, isRequiredToCloseMenu);
        }

        public void ShowSaveDisplay()
        {
            saveUIDisplay.ShowSaveIcon();
        }

        public void TeardownSpecificMenu(UIType targetUi)
        {
            // Unregistered types return before the stack is touched, so their entry stays on the
            // stack.
            if (_currentMenuUIList[(int)targetUi] == null) return;

            // Teardown runs even if the type is not on the stack; Remove drops only its first
            // occurrence.
            _currentMenuUIList[(int)targetUi].TeardownDisplay();

            if (!_currentOpenMenuList.Contains(targetUi)) return;
            _currentOpenMenuList.Remove(targetUi);
        }

        public void ResetQueue()
        {
            // Cancels the stored tween id, then clears both the pending menus here and the chest
            // menu's own queue.
            LeanTweenHelper.CheckAndCancelLeanTween(_delayQueueMenuLeanTweenId);
            _uiTypesQueue.Clear();
            chestOpenMenuController.ClearQueue();
        }

        public void ClearAllOpenMenu(List<UIType> exceptionUiTypes = null)
        {
            // Iterates over a copy because TeardownSpecificMenu removes entries from the list
            // being walked.
            List<UIType> copyList = new List<UIType>(_currentOpenMenuList);

            foreach (UIType uiType in copyList)
            {
                if (exceptionUiTypes == null || !exceptionUiTypes.Contains(uiType))
                {
                    ResetQueue();
                    TeardownSpecificMenu(uiType);
                }
            }

            // Excepted types keep their displays but are cleared from the stack too, so they no
            // longer count as open.
            _currentOpenMenuList.Clear();
        }
    }
}
