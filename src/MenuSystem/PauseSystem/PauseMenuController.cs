using AudioSystem;
using InputSystem;
using TransitionSystem;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace MenuSystem.PauseSystem
{
    /// <summary>
    /// Pause menu over the gameplay HUD: resume (0), options (1) and quit to the main menu (2).
    /// Quitting asks first on the menu's own confirmation panel, yes (0) or no (1). Gameplay and
    /// its music are paused while the menu is up.
    /// </summary>
    public class PauseMenuController : MonoBehaviour, IMenuUI, IButtonOwner
    {
        [Header("Root Object")]
        [SerializeField] private GameObject rootObject;
        [SerializeField] private CanvasGroup canvasGroup;

        [Header("Buttons")]
        [SerializeField] private PauseMenuButton resumeButton;
        [SerializeField] private PauseMenuButton optionButton;
        [SerializeField] private PauseMenuButton quitButton;

        [Header("Confirmation")]
        [SerializeField] private GameObject confirmationRootObject;
        [SerializeField] private Text confirmationText;
        [SerializeField] private PauseConfirmationButton confirmButton;
        [SerializeField] private PauseConfirmationButton cancelButton;

        private PauseMenuButton[] _menuButtons;
        private PauseConfirmationButton[] _confirmationButtons;
        private int _index;
        private int _confirmationIndex;
        private bool _isShowConfirmation;

        private void Start()
        {
            _menuButtons = new[] { resumeButton, optionButton, quitButton };
            _confirmationButtons = new[] { confirmButton, cancelButton };

            for (int i = 0; i < _menuButtons.Length; i++)
            {
                _menuButtons[i].Setup(i, this);
            }

            for (int i = 0; i < _confirmationButtons.Length; i++)
            {
                _confirmationButtons[i].Setup(i, this);
            }

            // Clicks first move the highlight, so sound and selection match keyboard confirm.
            resumeButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                SelectButtonWithIndex(0);
                OnClickResume();
            });
            optionButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                SelectButtonWithIndex(1);
                OnClickOption();
            });
            quitButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                SelectButtonWithIndex(2);
                OnClickQuit();
            });
            confirmButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                SelectButtonWithIndex(0);
                OnClickConfirmQuit();
            });
            cancelButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                SelectButtonWithIndex(1);
                OnClickCancelQuit();
            });

            confirmationText.text = Globals.QuitToMainMenuWarning;

            rootObject.SetActive(false);
            confirmationRootObject.SetActive(false);
        }

        /// <summary>
        /// Stops gameplay and its music; input unlocks when the fade-in ends, which runs on
        /// unscaled time.
        /// </summary>
        public void ShowDisplay(bool isPlayStartAnimation)
        {
            UIController.instance.SetIsLockInput(true);

            Time.timeScale = 0;
            AudioController.Instance.PauseCurrentBgm();

            rootObject.SetActive(true);
            confirmationRootObject.SetActive(false);
            _isShowConfirmation = false;
            ResetIndex();

            canvasGroup.alpha = 0;
            LeanTween.value(gameObject, 0, 1, LeanTweenHelper.ConvertFrameToSeconds(5, 30))
                .setOnUpdate((float alpha) => { canvasGroup.alpha = alpha; })
                .setIgnoreTimeScale(true)
                .setOnComplete(() => { UIController.instance.SetIsLockInput(false); });
        }

        private void Update()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.PauseMenu))
            {
                return;
            }

            HandleInput();
        }

        /// <summary>
        /// Up and down move through the menu, left and right through the confirmation; back or
        /// pause leaves the confirmation, or resumes from the menu.
        /// </summary>
        private void HandleInput()
        {
            if (InputMapper.Instance.GetButtonDown("Interact"))
            {
                OnConfirmSelectedButton();
                return;
            }

            if (InputMapper.Instance.GetButtonDown("Back") || InputMapper.Instance.GetButtonDown("Pause"))
            {
                if (_isShowConfirmation)
                {
                    OnClickCancelQuit();
                }
                else
                {
                    OnClickResume();
                }

                return;
            }

            if (_isShowConfirmation)
            {
                float horizontalDpad = InputMapper.Instance.GetAxisDown("HorizontalDpad");
                if (InputMapper.Instance.GetButtonDown("Left") || InputMapper.Instance.GetButtonDown("Right") || horizontalDpad != 0)
                {
                    // With two buttons either direction toggles.
                    SelectButtonWithIndex((_confirmationIndex + 1) % _confirmationButtons.Length);
                }

                return;
            }

            float verticalDpad = InputMapper.Instance.GetAxisDown("VerticalDpad");
            if (InputMapper.Instance.GetButtonDown("Up") || verticalDpad > 0)
            {
                OnVertical(-1);
            }
            else if (InputMapper.Instance.GetButtonDown("Down") || verticalDpad < 0)
            {
                OnVertical(1);
            }
        }

        private void OnVertical(int indexChange)
        {
            // Wraps both ways: up from resume goes to quit.
            SelectButtonWithIndex((_index + indexChange + _menuButtons.Length) % _menuButtons.Length);
        }

        private void OnConfirmSelectedButton()
        {
            // Runs the same listener as a click, so both paths share the checks.
            ISelectable selected = _isShowConfirmation ? (ISelectable)_confirmationButtons[_confirmationIndex] : _menuButtons[_index];
            selected.GameObject().GetComponent<Button>().onClick.Invoke();
        }

        private void ResetIndex()
        {
            _menuButtons[_index].SetUnSelected();
            _menuButtons[_index].SetTextUnSelected();
            _index = 0;
            _menuButtons[_index].SetSelected();
            _menuButtons[_index].SetTextSelected();
        }

        /// <summary>
        /// The index is read against the confirmation buttons while the confirmation is up, and
        /// against the menu buttons otherwise.
        /// </summary>
        public void SelectButtonWithIndex(int index)
        {
            if (UIController.instance.IsMenuInputLocked(UIType.PauseMenu))
            {
                return;
            }

            if (_isShowConfirmation)
            {
                if (_confirmationIndex == index)
                {
                    return;
                }

                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuHover);
                _confirmationButtons[_confirmationIndex].SetUnSelected();
                _confirmationIndex = index;
                _confirmationButtons[_confirmationIndex].SetSelected();
                return;
            }

            if (_index == index)
            {
                return;
            }

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuHover);
            _menuButtons[_index].SetUnSelected();
            _menuButtons[_index].SetTextUnSelected();
            _index = index;
            _menuButtons[_index].SetSelected();
            _menuButtons[_index].SetTextSelected();
        }

        private void OnClickResume()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.PauseMenu) || _isShowConfirmation)
            {
                return;
            }

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuExit);
            AudioController.Instance.ContinueCurrentBgm();

            UIController.instance.CloseMenu();
        }

        /// <summary>
        /// Opens the options over the pause menu; the options' own back returns here.
        /// </summary>
        private void OnClickOption()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.PauseMenu) || _isShowConfirmation)
            {
                return;
            }

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuEnter);

            UIController.instance.SetIsLockInput(true);
            UIController.instance.ShowMenu(UIType.Option);
        }

        private void OnClickQuit()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.PauseMenu) || _isShowConfirmation)
            {
                return;
            }

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuEnter);

            _isShowConfirmation = true;
            confirmationRootObject.SetActive(true);

            // No is selected each time the confirmation opens, so a double confirm does not quit.
            _confirmationButtons[_confirmationIndex].SetUnSelected();
            _confirmationIndex = 1;
            _confirmationButtons[_confirmationIndex].SetSelected();
        }

        private void OnClickCancelQuit()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.PauseMenu) || !_isShowConfirmation)
            {
                return;
            }

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuExit);

            _isShowConfirmation = false;
            confirmationRootObject.SetActive(false);
        }

        /// <summary>
        /// Leaves the run without its rewards: the screen fades to black, and at full black the
        /// game goes back to the main menu, which tears this menu down and restores time scale.
        /// </summary>
        private void OnClickConfirmQuit()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.PauseMenu) || !_isShowConfirmation)
            {
                return;
            }

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuSelect);

            UIController.instance.SetIsLockInput(true);

            float fadeDuration = LeanTweenHelper.ConvertFrameToSeconds(15, 30);
            TransitionController.Instance.StartFade(fadeDuration, fadeDuration, fadeDuration, LeanTweenType.linear);
            LeanTween.delayedCall(fadeDuration, () =>
            {
                AudioController.Instance.StopCurrentBgm();
                UIController.instance.GetGameStateController().GoToMenuStateWithoutSplashScreen();
            }).setIgnoreTimeScale(true);
        }

        /// <summary>
        /// Restores time scale and releases any held axis so the menu input does not leak into
        /// gameplay; the root is hidden and input unlocked after 0.1 s of unscaled time.
        /// </summary>
        public void TeardownDisplay()
        {
            UIController.instance.SetIsLockInput(true);
            InputMapper.Instance.ForceAxisUp();
            Time.timeScale = 1;
            LeanTween.delayedCall(0.1f, () =>
            {
                rootObject.SetActive(false);
                confirmationRootObject.SetActive(false);
                _isShowConfirmation = false;
                UIController.instance.OnMenuClosed();
            }).setIgnoreTimeScale(true);
        }
    }
}
