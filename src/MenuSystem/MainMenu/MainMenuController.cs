/*
 * Runs the main menu: an optional splash screen that waits for any key, then seven buttons
 * navigated by keys, pad or pointer, which open other menus, quit or open an external link. Awake
 * wires each button's click listener and registers it as an ISelectable in a fixed order whose
 * positions 0 to 6 are the indices the click handlers select. MainMenuInputHandler is polled from
 * Update and calls back into the navigation, confirm and any-key methods. The UIController input
 * lock and two splash flags gate every action; ShowDisplay sets layout and music, and
 * TeardownDisplay hides the menu and cancels what ShowDisplay left running.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AudioSystem;
using InputSystem;
using TransitionSystem;
using Utilities;
using MenuSystem.CharacterSelectionMenu;

namespace MenuSystem.MainMenu
{
    public class MainMenuController : MonoBehaviour, IMenuUI, IButtonOwner
    {
        [Header("Root Object")]
        [SerializeField]
        private GameObject rootObject;

        [Header("Submenus")]
        [SerializeField]
        private CharacterSelectionMenuController characterSelectionMenuController;

        [Header("Appearance")]
        [SerializeField]
        private GameObject mainLogo;
        [SerializeField]
        private Text startScreenText;
        [SerializeField]
        private CanvasGroup mainMenuCanvasGroup;
        [SerializeField]
        private GameObject isUnlockNewStageText;
        [SerializeField]
        private Text pressToStartText;
        [SerializeField]
        private Text xboxName;

        /// <summary>
        /// LeanTween ids of the splash text ping-pong and of the delayed switch to menu music, kept
        /// so OnStartScreenTween and TeardownDisplay can cancel them.
        /// </summary>
        int _leanTweenAlphaStart;
        int _leanTweenBgmDelay;

        [Header("Buttons")]
        [SerializeField]
        private Button goToGamePlayButton;
        [SerializeField]
        private Button goToBuildingHubButton;
        [SerializeField]
        private Button goToBestiaryButton;
        [SerializeField]
        private Button goToOptionButton;
        [SerializeField]
        private Button goToTutorialButton;
        [SerializeField]
        private Button quitButton;
        [SerializeField]
        private Button discordButton;

        /// <summary>
        /// _index always points into this list; every selection change unselects the old entry
        /// before selecting the new one, so only one stays highlighted.
        /// </summary>
        private List<ISelectable> _buttons = new List<ISelectable>();

        private MainMenuInputHandler _inputHandler;
        private int _index = 0;
        /// <summary>
        /// _isSplashScreen is true from a ShowDisplay with the start animation until the splash
        /// tween completes; _isOnSplashScreenTween covers just that tween, and input during either
        /// is ignored.
        /// </summary>
        private bool _isSplashScreen = false;
        private bool _isOnSplashScreenTween = false;

        private void Awake()
        {
            // Requires a MainMenuInputHandler on the same object; it receives this controller so
            // it can call back.
            _inputHandler = GetComponent<MainMenuInputHandler>();
            _inputHandler.Setup(this);

            goToGamePlayButton.onClick.AddListener(OnClickStartButton);
            // Each button object must carry an ISelectable component; the order of these Add calls
            // fixes the indices 0 to 6 used by the click handlers.
            _buttons.Add(goToGamePlayButton.GetComponent<ISelectable>());

            goToBuildingHubButton.onClick.AddListener(OnClickBuildingHubButton);
            _buttons.Add(goToBuildingHubButton.GetComponent<ISelectable>());

            goToBestiaryButton.onClick.AddListener(OnClickBestiaryButton);
            _buttons.Add(goToBestiaryButton.GetComponent<ISelectable>());

            goToOptionButton.onClick.AddListener(OnClickOptionButton);
            _buttons.Add(goToOptionButton.GetComponent<ISelectable>());

            goToTutorialButton.onClick.AddListener(OnClickTutorialButton);
            _buttons.Add(goToTutorialButton.GetComponent<ISelectable>());

            quitButton.onClick.AddListener(OnClickQuitButton);
            _buttons.Add(quitButton.GetComponent<ISelectable>());

            discordButton.onClick.AddListener(OnClickDiscordButton);
            _buttons.Add(discordButton.GetComponent<ISelectable>());

            // Gives each button its position and this owner, so hovering button i calls
            // SelectButtonWithIndex(i).
            for (int i = 0; i < _buttons.Count; i++)
            {
                _buttons[i].Setup(i, this);
            }
        }

        private void Start()
        {
            xboxName.gameObject.transform.parent.gameObject.SetActive(false);
        }

        public void ShowDisplay(bool isPlayStartAnimation)
        {
            rootObject.SetActive(true);

            UpdateXboxName();
            rootObject.transform.localPosition = Vector3.zero;

            // Moves the highlight straight to button 0, bypassing the lock checks and hover sound
            // in SelectButtonWithIndex.
            ResetIndex();

            isUnlockNewStageText.SetActive(ConstantData.IsShowStageUnlocked);

            if (isPlayStartAnimation)
            {
                // Splash layout: logo at y 120, buttons transparent, start text opaque and
                // pulsing; OnStartScreenTween later animates to the final layout.
                _isSplashScreen = true;

                mainLogo.transform.localPosition = new Vector3(mainLogo.transform.localPosition.x, 120, mainLogo.transform.localPosition.z);
                mainMenuCanvasGroup.alpha = 0.0f;
                startScreenText.color = new Color(startScreenText.color.r, startScreenText.color.g, startScreenText.color.b, 1);

                // Ping-pongs the start text alpha to 0 and back, 30 frames at 30 fps each way; the
                // id is stored so the loop can be cancelled.
                _leanTweenAlphaStart = LeanTween.alphaText(startScreenText.GetComponent<RectTransform>(), 0.0f, LeanTweenHelper.ConvertFrameToSeconds(frames: 30, fps: 30))
                    .setLoopPingPong().id;

                AudioController.Instance.PlayBgm(Globals.StartScreenBgmStringKey, isLoop: false);
                // The start music plays once, and the looping menu music is scheduled for when its
                // length has elapsed.
                _leanTweenBgmDelay = LeanTween.delayedCall(AudioController.Instance.GetBgmLength(Globals.StartScreenBgmStringKey), () =>
                {
                    AudioController.Instance.PlayBgm(Globals.MainMenuBgmStringKey, isLoop: true);
                }).id;

                // Input unlocks 0.2 s after display in both branches.
                LeanTween.delayedCall(0.2f, () => {
                    UIController.instance.SetIsLockInput(false);
                });
            }
            else
            {
                startScreenText.color = new Color(startScreenText.color.r, startScreenText.color.g, startScreenText.color.b, 0);
                // Same logo height 220 that the splash tween ends on, so both paths reach the same
                // final layout.
                mainLogo.transform.localPosition = new Vector3(mainLogo.transform.localPosition.x, 220, 0);
                mainMenuCanvasGroup.alpha = 1.0f;

                AudioController.Instance.PlayBgm(Globals.MainMenuBgmStringKey, isLoop: true);

                LeanTween.delayedCall(0.2f, () => {
                    UIController.instance.SetIsLockInput(false);
                });
            }
        }

        private void Update()
        {
            // While menu input is locked nothing is polled, so neither the splash key nor
            // navigation registers.
            if (UIController.instance.IsMenuInputLocked(UIType.MainMenu))
            {
                return;
            }

            _inputHandler.HandleInput();
        }

        private void ResetIndex()
        {
            _buttons[_index].SetUnSelected();
            _index = 0;
            _buttons[0].SetSelected();
        }

        public void SelectButtonWithIndex(int index)
        {
            // Returning on an unchanged index avoids replaying the hover sound and select
            // animation when the pointer re-enters or clicks the current button, or when
            // navigation has nowhere to go.
            if (UIController.instance.IsMenuInputLocked(UIType.MainMenu) ||
                _isSplashScreen ||
                _isOnSplashScreenTween ||
                _index == index)
            {
                return;
            }

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuHover);

            _buttons[_index].SetUnSelected();
            _index = index;
            _buttons[_index].SetSelected();
        }

        public void OnVertical(int indexChange)
        {
            if (_isSplashScreen || _isOnSplashScreenTween)
            {
                return;
            }

            int tempIndex = _index;
            if (_index < _buttons.Count - 1)
            {
                // Vertical steps wrap over every button except the last. With seven buttons the
                // modulus is 6: from 0 with -1, (0 - 1 + 6) % 6 = 5; from 5 with +1, (5 + 1 + 6) %
                // 6 = 0. Adding Count - 1 keeps the sum non-negative. On the last button tempIndex
                // equals _index, so nothing changes.
                tempIndex = (_index + indexChange + _buttons.Count - 1) % (_buttons.Count - 1);
            }
            SelectButtonWithIndex(tempIndex);
        }

        public void OnHorizontal()
        {
            if (_isSplashScreen || _isOnSplashScreenTween)
            {
                return;
            }

            int tempIndex = _index;

            // Horizontal input toggles between the last button and the column: from any other
            // button it jumps to the last, and from the last it returns to (Count - 2) / 2, which
            // with seven buttons is integer 5 / 2 = 2 before Ceil, so index 2.
            if (_index != _buttons.Count - 1)
            {
                tempIndex = _buttons.Count - 1;
            }
            else
            {
                tempIndex = (int)Mathf.Ceil((_buttons.Count - 2) / 2);
            }
            SelectButtonWithIndex(tempIndex);
        }

        public void OnConfirmSelectedButton()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.MainMenu))
            {
                return;
            }

            if (_isSplashScreen ||
                _isOnSplashScreenTween)
            {
                return;
            }

            // Confirm goes through the Button's onClick, so it runs the same handler as a pointer
            // click.
            _buttons[_index].GameObject().GetComponent<Button>().onClick.Invoke();
        }

        public void OnStartScreenAnyKeyDown(bool isSkipForActivity)
        {
            // Acts only during the splash screen and only once, because the tween flag set by
            // OnStartScreenTween blocks repeats.
            if (!_isSplashScreen ||
                UIController.instance.IsMenuInputLocked(UIType.MainMenu) ||
                _isOnSplashScreenTween)
            {
                return;
            }
            OnStartScreenTween(isSkipForActivity);
        }

        private void OnStartScreenTween(bool isSkipForActivity)
        {
            UpdateXboxName();

            // Set before any tween starts, so every navigation, confirm and click handler returns
            // until the completion callback clears it.
            _isOnSplashScreenTween = true;

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuEnter);

            // Stops the pulsing loop first, otherwise it would keep rewriting the text alpha
            // during the fade-out.
            LeanTweenHelper.CheckAndCancelLeanTween(_leanTweenAlphaStart);

            LeanTween.alphaText(startScreenText.GetComponent<RectTransform>(), 0.0f, LeanTweenHelper.ConvertFrameToSeconds(frames: 16, fps: 30));
            LeanTween.moveLocalY(mainLogo, 220, LeanTweenHelper.ConvertFrameToSeconds(frames: 16, fps: 30)).setEaseOutCirc();
            LeanTween.value(gameObject, 0.0f, 1.0f, LeanTweenHelper.ConvertFrameToSeconds(frames: 16, fps: 30)).setOnUpdate((float alpha) => {
                mainMenuCanvasGroup.alpha = alpha;
            }).setEaseOutCirc().setOnComplete(() => {

                // Both flags are cleared before OnClickStartButton, whose guard would otherwise
                // reject the call made for isSkipForActivity.
                _isSplashScreen = false;
                _isOnSplashScreenTween = false;

                if (isSkipForActivity)
                {
                    OnClickStartButton();
                }
            });
        }

        private void OnClickStartButton()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.MainMenu) ||
                _isSplashScreen ||
                _isOnSplashScreenTween)
            {
                return;
            }

            SelectButtonWithIndex(0);

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuToCharacterSelection);

            // Input stays locked for the whole slide and is released when the slide completes and
            // character selection is shown.
            UIController.instance.SetIsLockInput(true);

            characterSelectionMenuController.UpdateIconState();

            LeanTween.delayedCall(0.1f, () => {
                InputMapper.Instance.ForceAxisUp();
            });

            // Slides the whole menu along local X to 3737 over 24 frames at 30 fps; ShowDisplay
            // puts it back at the origin.
            LeanTween.moveLocalX(rootObject, 3737, LeanTweenHelper.ConvertFrameToSeconds(frames: 24, fps: 30))
            .setEase(LeanTweenType.easeInOutQuint).setOnComplete(() => {

                UIController.instance.ShowMenu(UIType.CharacterSelection, true);
                UIController.instance.SetIsLockInput(false);
            });

            // At frame 9 of the 24-frame slide the character selection display is refreshed and
            // its border animation started, while the main menu is still moving.
            LeanTween.delayedCall(LeanTweenHelper.ConvertFrameToSeconds(frames: 9, fps: 30), () => {

                characterSelectionMenuController.UpdateDisplay();
                characterSelectionMenuController.PlayBorderBoxAnimation(false);
            });
        }

        private void OnClickBuildingHubButton()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.MainMenu) ||
                _isSplashScreen ||
                _isOnSplashScreenTween)
            {
                return;
            }

            SelectButtonWithIndex(1);

            // Input is locked here, and this method does not unlock it; the same holds for the
            // bestiary, option and tutorial handlers.
            UIController.instance.SetIsLockInput(true);

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuEnter);

            UIController.instance.ShowMenu(UIType.BuildingHub, true);
        }

        private void OnClickBestiaryButton()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.MainMenu) ||
                _isSplashScreen ||
                _isOnSplashScreenTween)
            {
                return;
            }

            SelectButtonWithIndex(2);

            UIController.instance.SetIsLockInput(true);

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuEnter);

            UIController.instance.ShowMenu(UIType.Bestiary, true);
        }

        private void OnClickOptionButton()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.MainMenu) ||
                _isSplashScreen ||
                _isOnSplashScreenTween)
            {
                return;
            }

            SelectButtonWithIndex(3);

            UIController.instance.SetIsLockInput(true);

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuEnter);

            UIController.instance.ShowMenu(UIType.Option, true);
        }

        private void OnClickTutorialButton()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.MainMenu) ||
                _isSplashScreen ||
                _isOnSplashScreenTween)
            {
                return;
            }

            SelectButtonWithIndex(4);

            UIController.instance.SetIsLockInput(true);

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuEnter);

            UIController.instance.ShowMenu(UIType.Tutorial, true);
        }

        private void OnClickQuitButton()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.MainMenu) ||
                _isSplashScreen ||
                _isOnSplashScreenTween)
            {
                return;
            }

            SelectButtonWithIndex(5);

            UIController.instance.SetIsLockInput(true);

            // Fade of 0.5 s in, 2 s hold and 0.5 s out; the quit call is scheduled 0.5 s later,
            // when the fade-in ends.
            TransitionController.Instance.StartFade(fadeInDuration: 0.5f, stayDuration: 2, fadeOutDuration: 0.5f, tweenType: LeanTweenType.linear);
            LeanTween.delayedCall(0.5f, () => {
                Application.Quit();
            });

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuEnter);
        }

        private void OnClickDiscordButton()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.MainMenu) ||
                _isSplashScreen ||
                _isOnSplashScreenTween)
            {
                return;
            }

            // Unlike the other handlers this one leaves input unlocked, since the menu stays on
            // screen.
            SelectButtonWithIndex(6);

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuEnter);

            Application.OpenURL("https://discord.com/invite/example");
        }

        private void UpdateXboxName()
        {
            xboxName.text = "Welcome, Guest";
        }

        public void TeardownDisplay()
        {
            // Locks input on exit and cancels the splash text loop and the pending switch to menu
            // music, so neither continues after the menu is hidden.
            rootObject.SetActive(false);

            UIController.instance.SetIsLockInput(true);
            LeanTween.delayedCall(0.1f, () => {
                InputMapper.Instance.ForceAxisUp();
            });

            LeanTweenHelper.CheckAndCancelLeanTween(_leanTweenAlphaStart);
            LeanTweenHelper.CheckAndCancelLeanTween(_leanTweenBgmDelay);
        }
    }
}
