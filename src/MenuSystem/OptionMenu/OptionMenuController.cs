/*
 * Drives the options screen, where the player cycles window mode and resolution, adjusts music and
 * effect volume, saves, resets game data, opens credits or leaves. Start wires the button
 * listeners, hides the screen and applies the saved graphics choice. ShowDisplay then rebuilds the
 * ordered navigation list and reloads the saved indices each time the screen opens. Keyboard and
 * pad input reaches it through OptionMenuInputHandler, called from Update only while the Option
 * menu's input is unlocked, and pointer input reaches it through the ISelectable entries. Graphics
 * changes are applied to the screen at once, and the _isSave flag records whether they have been
 * committed to ConstantData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AudioSystem;
using CameraSystem;
using Utilities;
using InputSystem;
using SaveSystem;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace MenuSystem.OptionMenu
{
    public class OptionMenuController : MonoBehaviour, IMenuUI, IButtonOwner
    {
        [Header("Root Object")]
        [SerializeField]
        private GameObject rootObject;

        [Header("Animations")]
        [SerializeField]
        private Animator animator;

        [SerializeField]
        private AnimationClip startAnimation;

        [SerializeField]
        private AnimationClip pressedAnimationClip;
        

        [Header("Graphic Settings")]
        [SerializeField]
        private GameObject windowsModeRootObject;

        [SerializeField]
        private Text windowsModeDisplay;

        [SerializeField]
        private Button windowsModeLeft;

        [SerializeField]
        private Button windowsModeRight;

        [SerializeField]
        private OptionsElement windowsModeDisplaySelectable;

        [SerializeField]
        private GameObject resolutionRootObject;

        [SerializeField]
        private Text resolutionModeDisplay;

        [SerializeField]
        private Button resolutionModeLeft;

        [SerializeField]
        private Button resolutionModeRight;

        [SerializeField]
        private OptionsElement resolutionsModeDisplaySelectable;


        [Header("Audio Settings")]
        [SerializeField]
        private Slider bgmSlider;

        [SerializeField]
        private Slider sfxSlider;

        [SerializeField]
        private Text bgmDisplay;

        [SerializeField]
        private Text sfxDisplay;

        [Header("Buttons")]
        [SerializeField]
        private Button resetAllDataButton;

        [SerializeField]
        private Button saveSettingButton;

        [SerializeField]
        private Button creditsButton;

        [SerializeField]
        private Button backToMainMenuButton;

        [SerializeField]
        private Text backToMainMenuButtonText;

        private OptionMenuInputHandler _inputHandler;

        /// <summary>
        /// Navigation order used by _index, OnVertical and OnHorizontal; rebuilt on every
        /// ShowDisplay, so it is empty until the screen is first opened.
        /// </summary>
        private List<ISelectable> _selectableObject = new List<ISelectable>();

        private int _index;

        /// <summary>
        /// Index into Globals.SupportedFullScreenModes for the window mode currently shown and
        /// applied, saved or not.
        /// </summary>
        private int _currentWindowsModeIndex;
        /// <summary>
        /// 0 means the display's native resolution, and any other value n means
        /// Globals.SupportedResolutions[n - 1].
        /// </summary>
        private int _currentResolutionModeIndex;
        /// <summary>
        /// One keyboard or pad step on the slider, a tenth of its range: with a maxValue of 100
        /// each step is 10.
        /// </summary>
        private int _bgmSliderStep;
        private int _sfxSliderStep;

        /// <summary>
        /// True only while the shown settings match what was last committed, set by ShowDisplay and
        /// OnSaveEvent and cleared by any change; OnClickMainButton and OnDestroy read it.
        /// </summary>
        private bool _isSave;

        /// <summary>
        /// Whole-number slider values recorded on open and on save, so that discarding changes can
        /// put the sliders back.
        /// </summary>
        private int _defaultBgmVolume;
        private int _defaultSfxVolume;

        private void Awake()
        {
            // Fetched in Awake so the handler exists before Start calls Setup on it.
            _inputHandler = GetComponent<OptionMenuInputHandler>();
        }


        private void Start()
        {
            _inputHandler.Setup(this);

            SetupGraphicsSetting();

            SetupAudioSettings();

            resetAllDataButton.onClick.AddListener(OnClickResetAllData);
            saveSettingButton.onClick.AddListener(OnClickSaveSettingButton);
            creditsButton.onClick.AddListener(OnClickCredits);
            backToMainMenuButton.onClick.AddListener(OnClickMainButton);

            rootObject.SetActive(false);

            // Puts the saved resolution and window mode on screen at startup, even if the menu is
            // never opened.
            ApplySettings(true);
        }

        /// <summary>
        /// The first four entries always sit at indexes 0 to 3 in this order, which OnHorizontal's
        /// switch and the SelectButtonWithIndex(0) and (1) calls in the arrow handlers depend on.
        /// Only the reset button is optional, so the list holds 8 entries in the menu state and 7
        /// in any other state.
        /// </summary>
        private void SetupButtonNavigation()
        {
            _selectableObject.Clear();
            _selectableObject.Add(windowsModeDisplaySelectable);
            _selectableObject.Add(resolutionsModeDisplaySelectable);
            _selectableObject.Add(bgmSlider.GetComponent<ISelectable>());
            _selectableObject.Add(sfxSlider.GetComponent<ISelectable>());
            //we only show reset all data button in menu state
            if (ConstantData.currentGameState == GameState.MenuState)
            {
                _selectableObject.Add(resetAllDataButton.GetComponent<ISelectable>());
            }

            resetAllDataButton.gameObject.SetActive(ConstantData.currentGameState == GameState.MenuState);

            _selectableObject.Add(saveSettingButton.GetComponent<ISelectable>());
            _selectableObject.Add(creditsButton.GetComponent<ISelectable>());
            _selectableObject.Add(backToMainMenuButton.GetComponent<ISelectable>());

            // Tells each entry its position, so that a pointer event on it can select the matching
            // index.
            for (int i = 0; i < _selectableObject.Count; i++)
            {
                _selectableObject[i].Setup(i, this);
            }
        }

        private void SetupGraphicsSetting()
        {
            windowsModeLeft.onClick.AddListener(() => { OnClickLeftRightWindowsSettings(-1); });
            windowsModeRight.onClick.AddListener(() => { OnClickLeftRightWindowsSettings(1); });

            resolutionModeLeft.onClick.AddListener(() => { OnClickLeftRightResolutionsSettings(-1); });
            resolutionModeRight.onClick.AddListener(() => { OnClickLeftRightResolutionsSettings(1); });
        }

        private void SetupAudioSettings()
        {
            // The sliders run at ten times the audio scale: ConstantData and AudioController use
            // value / 10, and the slider uses value * 10.
            _bgmSliderStep = (int)(bgmSlider.maxValue / 10);
            _sfxSliderStep = (int)(sfxSlider.maxValue / 10);

            bgmSlider.value = ConstantData.BGMVolume * 10;
            sfxSlider.value = ConstantData.SFXVolume * 10;

            bgmDisplay.text = bgmSlider.value.ToString();
            sfxDisplay.text = sfxSlider.value.ToString();

            bgmSlider.onValueChanged.AddListener(sliderValue =>
            {
                // Applies the volume live while the slider moves; it is only committed when the
                // settings are saved.
                AudioController.Instance.SetBgmVolume(sliderValue / 10);
                bgmDisplay.text = sliderValue.ToString();
                _isSave = false;
            });

            sfxSlider.onValueChanged.AddListener(sliderValue =>
            {
                // Plays the feedback sound only for a real volume change made while the Option
                // menu accepts input, so rewrites of the same value and changes made while it is
                // locked stay silent.
                if (sliderValue != AudioController.Instance.GetSfxVolume() * 10
                    && !UIController.instance.IsMenuInputLocked(UIType.Option))
                {
                    AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuSelect);
                }

                AudioController.Instance.SetSfxVolume(sliderValue / 10);
                sfxDisplay.text = sliderValue.ToString();
                _isSave = false;
            });
        }

        /// <summary>
        /// Returns the volume on the audio scale, the slider value divided by 10.
        /// </summary>
        public float GetBGMVolume()
        {
            return bgmSlider.value / 10;
        }

        public float GetSFXVolume()
        {
            return sfxSlider.value / 10;
        }

        public void ShowDisplay(bool isPlayStartAnimation = false)
        {
            // Restarts the opening animation from its first frame each time the screen is shown.
            animator.Play(startAnimation.name, 0, 0);
            // Must run before any navigation, because ResetIndex, OnVertical and
            // SelectButtonWithIndex index into the list it builds.
            SetupButtonNavigation();

            // Starts from the committed choices, so edits left unsaved when the screen last closed
            // are not shown again.
            _currentWindowsModeIndex = ConstantData.SelectedWindowModeIndexForSave;
            _currentResolutionModeIndex = ConstantData.SelectedResolutionIndexForSave;

            windowsModeDisplay.text = Globals.SupportedFullScreenModesDisplayText[_currentWindowsModeIndex];

            if (_currentResolutionModeIndex == 0)
            {
                resolutionModeDisplay.text = Display.main.systemWidth + " x " + Display.main.systemHeight + " (system default)";
            }
            else
            {
                resolutionModeDisplay.text =
                    Globals.SupportedResolutions[_currentResolutionModeIndex - 1].Horizontal + " x " + Globals.SupportedResolutions[_currentResolutionModeIndex - 1].Vertical;
            }

            // Truncates each slider to a whole number and records it as the value that discarding
            // changes restores.
            _defaultBgmVolume = (int)bgmSlider.value;
            bgmSlider.value = _defaultBgmVolume;

            _defaultSfxVolume = (int)sfxSlider.value;
            sfxSlider.value = _defaultSfxVolume;

            _isSave = true;

            rootObject.SetActive(true);

            // Unscaled time lets the unlock fire even when the game is paused with a time scale of
            // zero.
            LeanTween.delayedCall(startAnimation.length, () => { UIController.instance.SetIsLockInput(false); }).setIgnoreTimeScale(true);

            switch (ConstantData.currentGameState)
            {
                case GameState.MenuState:
                    backToMainMenuButtonText.text = "Return to main menu";
                    break;
                case GameState.GameplayState:
                    backToMainMenuButtonText.text = "Return to pause menu";
                    break;
            }
        }

        private void UpdateGraphicsSettings(bool isBackToDefault)
        {
            // Screen.SetResolution applies its change after the current frame, so the camera size
            // is recalculated later, in DelayCalculateCameraSize.
            ApplySettings(isBackToDefault);
            StartCoroutine(DelayCalculateCameraSize());
        }

        /// <summary>
        /// Passing true applies the committed ConstantData choice, and passing false applies the
        /// indices currently being edited. Index 0 means the native display size, and any other
        /// index n uses Globals.SupportedResolutions[n - 1].
        /// </summary>
        private void ApplySettings(bool isBackToDefault)
        {
            int resolutionIndex = _currentResolutionModeIndex;
            int windowModeIndex = _currentWindowsModeIndex;

            if (isBackToDefault)
            {
                resolutionIndex = ConstantData.SelectedResolutionIndexForSave;
                windowModeIndex = ConstantData.SelectedWindowModeIndexForSave;
            }

            if (resolutionIndex == 0)
            {
                Screen.SetResolution(Display.main.systemWidth, Display.main.systemHeight, Globals.SupportedFullScreenModes[windowModeIndex]);
                return;
            }

            Screen.SetResolution(Globals.SupportedResolutions[resolutionIndex - 1].Horizontal, Globals.SupportedResolutions[resolutionIndex - 1].Vertical,
                Globals.SupportedFullScreenModes[windowModeIndex]);
        }

        /// <summary>
        /// Writes the committed choice, not the edited one, into the Unity standalone
        /// "Screenmanager" player prefs keys, which the player reads at the next launch for its
        /// starting window size and mode. With no saved resolution (index 0) it stores the
        /// display's native size.
        /// </summary>
        private void OnApplicationQuit()
        {
            int savedResolution = FBPP.GetInt(Globals.ResolutionSaveString, 0);
            int savedWindows = FBPP.GetInt(Globals.WindowsModeSaveString, 0);

            savedResolution = ConstantData.SelectedResolutionIndexForSave;
            savedWindows = ConstantData.SelectedWindowModeIndexForSave;

            int width = Display.main.systemWidth;
            int height = Display.main.systemHeight;

            FullScreenMode mode = Globals.SupportedFullScreenModes[savedWindows];

            if (savedResolution != 0)
            {
                width = Globals.SupportedResolutions[savedResolution - 1].Horizontal;
                height = Globals.SupportedResolutions[savedResolution - 1].Vertical;
                mode = Globals.SupportedFullScreenModes[savedWindows];
            }

            PlayerPrefs.SetInt("Screenmanager Resolution Height", height);
            PlayerPrefs.SetInt("Screenmanager Resolution Width", width);
            PlayerPrefs.SetInt("Screenmanager Fullscreen mode", (int)mode);
            PlayerPrefs.SetInt("Screenmanager Resolution Use Native", 1);
        }


        private IEnumerator DelayCalculateCameraSize()
        {
            // WaitForSeconds counts scaled time, so this wait advances with Time.timeScale.
            yield return new WaitForSeconds(1);
            CameraController.Instance.RecalculateCameraSize();
        }

        private void Update()
        {
            // While another menu or a transition holds the lock, keyboard and pad input is ignored
            // completely.
            if (UIController.instance.IsMenuInputLocked(UIType.Option))
            {
                return;
            }

            _inputHandler.HandleInput();
        }

        /// <summary>
        /// Assumes the list has been built, which ShowDisplay does before the screen can be closed.
        /// </summary>
        private void ResetIndex()
        {
            _selectableObject[_index].SetUnSelected();
            _index = 0;
            _selectableObject[_index].SetSelected();
        }

        public void SelectButtonWithIndex(int index)
        {
            // Reselecting the current index is skipped, so hovering over the same entry does not
            // replay the hover sound.
            if (UIController.instance.IsMenuInputLocked(UIType.Option) || _index == index)
            {
                return;
            }

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuHover);

            _selectableObject[_index].SetUnSelected();
            _index = index;
            _selectableObject[_index].SetSelected();
        }

        public void OnHorizontal(int indexChange)
        {
            if (UIController.instance.IsMenuInputLocked(UIType.Option))
            {
                return;
            }

            // Any sideways press marks the settings unsaved, including on entries outside 0 to 3,
            // where nothing else changes.
            _isSave = false;

            switch (_index)
            {
                //Windows SELECTION
                case 0:
                    OnClickLeftRightWindowsSettings(indexChange);
                    break;
                //Resolutions SELECTION
                case 1:
                    OnClickLeftRightResolutionsSettings(indexChange);
                    break;
                //BGM Volumes
                case 2:
                    // Clamped to [0, maxValue], so with a maxValue of 100 and a step of 10, a
                    // value of 95 left by a mouse drag goes to 100 rather than 105.
                    bgmSlider.value = Math.Clamp(bgmSlider.value + _bgmSliderStep * indexChange, 0, bgmSlider.maxValue);
                    break;
                //SFX Volumes
                case 3:
                    sfxSlider.value = Math.Clamp(sfxSlider.value + _sfxSliderStep * indexChange, 0, sfxSlider.maxValue);
                    break;
            }
        }

        public void OnVertical(int indexChange)
        {
            // Wraps in both directions: with 8 entries, moving up from index 0 gives (0 - 1 + 8) %
            // 8 = 7, the last entry.
            int newIndex = (_index + indexChange + _selectableObject.Count) % _selectableObject.Count;
            SelectButtonWithIndex(newIndex);
        }

        public void OnConfirmSelectedButton()
        {
            // Only entries whose object carries a Button react; the option rows and sliders are
            // changed through OnHorizontal.
            _selectableObject[_index].GameObject().GetComponent<Button>()?.onClick.Invoke();
        }

        private void OnClickResetAllData()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.Option))
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            // Only the confirm action wipes and saves the gameplay data, then shows the OK dialog;
            // cancelling does nothing.
            UIController.instance.SetupConfirmEvent(
                () =>
                {
                    SaveController.Instance.ResetAllGameplayData();
                    SaveController.Instance.Save();
                    UIController.instance.ShowMenu(UIType.OK);
                },
                () => { },
                Globals.ResetAllDataWarning
            );

            UIController.instance.ShowMenu(UIType.Confirmation);
            // Blocks this menu's input while the confirmation dialog is in front.
            UIController.instance.SetIsLockInput(true);

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuSelect);
        }

        private void OnClickSaveSettingButton()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.Option))
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuSelect);

            OnSaveEvent();
        }

        /// <summary>
        /// Commits the edited graphics indices to ConstantData and records the current slider
        /// values as the new restore point before saving through SaveController.
        /// </summary>
        private void OnSaveEvent()
        {
            ConstantData.SelectedWindowModeIndexForSave = _currentWindowsModeIndex;
            ConstantData.SelectedResolutionIndexForSave = _currentResolutionModeIndex;
            _defaultBgmVolume = (int)bgmSlider.value;
            _defaultSfxVolume = (int)sfxSlider.value;
            SaveController.Instance.Save();
            _isSave = true;
        }

        private void OnClickLeftRightWindowsSettings(int indexChange)
        {
            if (UIController.instance.IsMenuInputLocked(UIType.Option))
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            _isSave = false;
            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuSelect);

            // Moves the highlight to the window-mode row, so that clicking its arrow with the
            // pointer also selects it.
            SelectButtonWithIndex(0);

            // Wraps over the supported modes: with 3 modes, going left from 0 gives (0 - 1 + 3) %
            // 3 = 2.
            _currentWindowsModeIndex =
                (_currentWindowsModeIndex + indexChange + Globals.SupportedFullScreenModes.Length) % Globals.SupportedFullScreenModes.Length;
            windowsModeDisplay.text = Globals.SupportedFullScreenModesDisplayText[_currentWindowsModeIndex];

            // Applies the new mode at once as a preview; it only persists if OnSaveEvent later
            // commits it.
            UpdateGraphicsSettings(false);

            // Plays the press animation on the arrow matching the direction, even when the press
            // came from the keyboard or pad.
            if (indexChange < 0)
            {
                windowsModeLeft.GetComponent<Animator>()
                    .Play(pressedAnimationClip.name, 0, 0);
                return;
            }

            windowsModeRight.GetComponent<Animator>()
                .Play(pressedAnimationClip.name, 0, 0);
        }

        private void OnClickLeftRightResolutionsSettings(int indexChange)
        {
            if (UIController.instance.IsMenuInputLocked(UIType.Option))
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            _isSave = false;
            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuSelect);

            SelectButtonWithIndex(1);

            //+1 for add default value to index
            _currentResolutionModeIndex =
                (_currentResolutionModeIndex + indexChange + (Globals.SupportedResolutions.Length + 1)) % (Globals.SupportedResolutions.Length + 1);

            if (_currentResolutionModeIndex == 0)
            {
                resolutionModeDisplay.text = Display.main.systemWidth + " x " + Display.main.systemHeight + " (system default)";
            }
            else
            {
                resolutionModeDisplay.text =
                    Globals.SupportedResolutions[_currentResolutionModeIndex - 1].Horizontal + " x " + Globals.SupportedResolutions[_currentResolutionModeIndex - 1].Vertical;
            }

            UpdateGraphicsSettings(false);

            if (indexChange < 0)
            {
                resolutionModeLeft.GetComponent<Animator>().Play(pressedAnimationClip.name, 0, 0);
                return;
            }

            resolutionModeRight.GetComponent<Animator>().Play(pressedAnimationClip.name, 0, 0);
        }

        public void OnClickCredits()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.Option))
            {
                return;
            }

            // Locks this menu's input before the credits screen opens over it.
            UIController.instance.SetIsLockInput(true);

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuEnter);
            UIController.instance.ShowMenu(UIType.Credits);
        }

        public void OnClickMainButton()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.Option))
            {
                return;
            }

            // If there are unsaved changes, asks before leaving: saving commits the changes, and
            // discarding puts back the committed graphics and the recorded volumes. Resetting the
            // sliders fires their listeners, which also restore the audio volumes.
            if (!_isSave)
            {
                UIController.instance.SetIsLockInput(true);

                UIController.instance.SetupConfirmEvent(
                    () =>
                    {
                        OnSaveEvent();
                        UIController.instance.TeardownSpecificMenu(UIType.Option);
                    },
                    () =>
                    {
                        UpdateGraphicsSettings(true);

                        bgmSlider.value = _defaultBgmVolume;
                        sfxSlider.value = _defaultSfxVolume;
                        UIController.instance.TeardownSpecificMenu(UIType.Option);
                    },
                    Globals.UnsaveOptionWarning,
                    true
                );

                UIController.instance.SetIsLockInput(true);
                UIController.instance.ShowMenu(UIType.Confirmation);
            }
            else
            {
                // Nothing to save, so it closes at once and holds input for 0.1 s, which keeps the
                // same press from acting on the menu underneath.
                UIController.instance.TeardownSpecificMenu(UIType.Option);
                UIController.instance.SetLockInputDuration(0.1f, true);
            }

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuExit);
        }

        public void TeardownDisplay()
        {
            rootObject.SetActive(false);

            // Leaves the first entry highlighted for the next time the screen opens.
            ResetIndex();

            // Calls InputMapper.ForceAxisUp after 0.1 s of unscaled time, once the screen has
            // closed.
            LeanTween.delayedCall(0.1f, () => { InputMapper.Instance.ForceAxisUp(); }).setIgnoreTimeScale(true);
        }

        private void OnDestroy()
        {
            // Unsaved graphics edits are put back to the committed choice when this object is
            // destroyed.
            if (!_isSave)
            {
                ApplySettings(true);
            }
        }
    }
}
