/*
 * Runs the character selection screen: it builds one button per character, tracks the selected
 * one, shows that character's details, and either hands off to weapon selection or backs out. On
 * each unlocked frame, Update asks the input handler for input, which calls back into OnVertical,
 * OnHorizontal, OnConfirmSelectedButton and OnClickMainButton. Mouse hover reaches
 * SelectButtonWithIndex through each button. Keyboard, D-pad and hover selection changes all go
 * through SelectButtonWithIndex, which keeps _index, the highlight and the display in step. Button
 * position i, character data i, unlock flag i and enum value i all refer to the same character.
 */
using System;
using System.Collections.Generic;
using AudioSystem;
using MenuSystem.Bestiary.PlayerCharacter;
using MenuSystem.WeaponSelectionMenu;
using PlayerSystem;
using QFSW.MOP2;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace MenuSystem.CharacterSelectionMenu
{
    public class CharacterSelectionMenuController : PoolableMonoBehaviour, IButtonOwner
    {
        private List<SelectionButton> _allButtons = new List<SelectionButton>();
        private PlayerDataManager _playerData;

        /// <summary>
        /// One local shadow position per character index, applied in UpdateDisplay. Start replaces
        /// this array with fixed entries.
        /// </summary>
        private Vector2[] _shadowPosition = new Vector2[Enum.GetValues(typeof(PlayerCharacterEnum)).Length];

        [Header("Root Object")]
        [SerializeField] private GameObject rootObject;
        [SerializeField] private Transform buttonLayoutRoot;

        [Header("Submenus")]
        [SerializeField] private WeaponSelectionMenuController weaponSelectionMenuController;

        [Header("Appearance")]
        [SerializeField] private Animator animator;
        [SerializeField] private AnimationClip topAndBottomBarUpAnimationClip;
        [SerializeField] private AnimationClip topAndBottomBarDownAnimationClip;
        [SerializeField] private Image currentCharacterImageDisplay;
        [SerializeField] private Animator currentCharacterShadow;
        [SerializeField] private Text descriptionHeader;
        [SerializeField] private Text descriptionText;

        [Header("Buttons")]
        [SerializeField] private GameObject buttonPrefab;

        private CharacterSelectionInputHandler _inputHandler;
        /// <summary>
        /// Index of the selected button. The grid movement code treats it as row times
        /// constraintCount plus column.
        /// </summary>
        private int _index;

        private void Awake()
        {
            _inputHandler = GetComponent<CharacterSelectionInputHandler>();
        }

        private void Start()
        {
            _shadowPosition = new[]
            {
                new Vector2(-3371f, -610f),
                new Vector2(-3371f, -570f),
                new Vector2(-3371f, -663f),
                new Vector2(-3371f, -644f),
                new Vector2(-3371f, -691.2f)
            };

            _playerData = PlayerDataManager.Instance;
            _inputHandler.Setup(this);
            // Buttons are created in enum order, so list position i matches the character index i
            // used everywhere else in this class.
            for (int i = 0; i < Enum.GetValues(typeof(PlayerCharacterEnum)).Length; i++)
            {
                PlayerCharacterData data = _playerData.GetPlayerCharacterDescriptionData(i);
                GameObject newButton = Instantiate(buttonPrefab, buttonLayoutRoot);
                _allButtons.Add(newButton.GetComponent<SelectionButton>());
                _allButtons[i].GetComponent<ISelectable>().Setup(i, this);
                // newButton is declared inside the loop, so each listener captures its own button.
                _allButtons[i].GetComponent<Button>().onClick.AddListener(() =>
                {
                    // Selecting the clicked button first points _index at it before the select
                    // handler reads _index.
                    newButton.GetComponent<SelectionButton>().OnPointerEnter(null);
                    OnClickSelectCharacterButton();
                });

                _allButtons[i].SetAppearance(data.characterSprite, data.characterName);
                _allButtons[i].SetUnSelected();
            }

            // Must run after every button exists, because it indexes into _allButtons. It leaves
            // button zero highlighted.
            ResetIndex();
        }

        /// <summary>
        /// Assumes ConstantData.UnlockedCharacter holds at least one flag per button.
        /// </summary>
        public void UpdateIconState()
        {
            for (int i = 0; i < _allButtons.Count; i++)
            {
                _allButtons[i].SetState(ConstantData.UnlockedCharacter[i]);
            }
        }

        public void PlayBorderBoxAnimation(bool isOut)
        {
            animator.Play(isOut ? topAndBottomBarUpAnimationClip.name : topAndBottomBarDownAnimationClip.name, 0, 0f);
        }

        private void Update()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.CharacterSelection))
            {
                return;
            }

            _inputHandler.HandleInput();
        }

        /// <summary>
        /// Unlike SelectButtonWithIndex, this plays no sound and does not refresh the display.
        /// </summary>
        private void ResetIndex()
        {
            _allButtons[_index].GetComponent<ISelectable>().SetUnSelected();
            _index = 0;
            _allButtons[_index].GetComponent<ISelectable>().SetSelected();
        }

        public void SelectButtonWithIndex(int index)
        {
            // Reselecting the current index is ignored, so repeated hover events on the same
            // button don't replay the sound or refresh the display.
            if (UIController.instance.IsMenuInputLocked(UIType.CharacterSelection) || _index == index)
            {
                return;
            }

            SingletonMonoBehaviour<AudioController>.Instance.PlayOneShotSfx(Globals.SfxMenuHover, null);
            _allButtons[_index].GetComponent<ISelectable>().SetUnSelected();
            _index = index;
            _allButtons[_index].GetComponent<ISelectable>().SetSelected();
            UpdateDisplay();
        }

        public void UpdateDisplay()
        {
            // A locked character shows as a black silhouette with placeholder text instead of its
            // name and descriptions.
            currentCharacterImageDisplay.color = ConstantData.UnlockedCharacter[_index] ? Color.white : Color.black;
            string characterName = _playerData.GetPlayerCharacterDescriptionData(_index).characterName;
            string characterPassiveDescription = _playerData.GetPlayerCharacterDescriptionData(_index)
                .characterPassiveDescription;
            string characterActiveDescription = _playerData.GetPlayerCharacterDescriptionData(_index)
                .characterActiveDescription;

            switch (ConstantData.UnlockedCharacter[_index])
            {
                case false:
                    descriptionHeader.text = "???";
                    descriptionText.text = "This character is locked.";
                    break;
                case true:
                    descriptionHeader.text = characterName;
                    // One blank line separates the passive and active descriptions.
                    descriptionText.text = characterPassiveDescription + "\n\n" + characterActiveDescription;
                    break;
            }

            currentCharacterImageDisplay.GetComponent<Animator>()
                .Play(_playerData.GetPlayerCharacterDescriptionData(_index).characterAnimationIdleClip.name);
            currentCharacterShadow.Play(_playerData.GetPlayerCharacterDescriptionData(_index).characterAnimationIdleClip
                .name);
            // _shadowPosition needs an entry for every selectable index.
            currentCharacterShadow.transform.localPosition = _shadowPosition[_index];
        }

        /// <summary>
        /// Uses the grid's constraintCount as the row width. Movement stops at row edges instead of
        /// wrapping.
        /// </summary>
        public void OnHorizontal(int indexChange)
        {
            int newIndex = 0;
            switch (indexChange)
            {
                // Example with constraintCount 3: from index 3, moving left gives 2 % 3 == 2, so
                // it returns and stays on the row's first column. From index 2, moving right gives
                // 3 % 3 == 0 and also returns. From index 0, moving left gives -1 % 3, which is -1
                // in C#; it falls through, clamps to 0, and SelectButtonWithIndex ignores the
                // unchanged index.
                case -1 when (_index + indexChange) % buttonLayoutRoot.GetComponent<GridLayoutGroup>().constraintCount ==
                             buttonLayoutRoot.GetComponent<GridLayoutGroup>().constraintCount - 1:
                case 1 when (_index + indexChange) % buttonLayoutRoot.GetComponent<GridLayoutGroup>().constraintCount ==
                            0:
                    return;
            }

            // Clamping stops a right move on the last, possibly partial row from going past the
            // final button.
            newIndex = Math.Clamp(_index + indexChange, 0,
                _allButtons.Count - 1);

            SelectButtonWithIndex(newIndex);
        }

        public void OnVertical(int indexChange)
        {
            // Example with 5 buttons and constraintCount 3: from index 1, moving down reaches 4
            // and is allowed. From index 2 it would reach 5, past the last index 4, so nothing
            // happens.
            if (_index + buttonLayoutRoot.GetComponent<GridLayoutGroup>()
                    .constraintCount * indexChange >
                _allButtons.Count - 1 ||
                _index + buttonLayoutRoot.GetComponent<GridLayoutGroup>()
                    .constraintCount * indexChange < 0)
            {
                return;
            }

            int newIndex = _index + buttonLayoutRoot.GetComponent<GridLayoutGroup>()
                .constraintCount * indexChange;

            SelectButtonWithIndex(newIndex);
        }

        public void OnConfirmSelectedButton()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.CharacterSelection))
            {
                return;
            }

            // Confirm reuses the button's click listener, so keyboard and mouse selection follow
            // the same path.
            _allButtons[_index].GetComponent<Button>().onClick.Invoke();
        }

        public void OnClickMainButton()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.CharacterSelection))
            {
                return;
            }

            SingletonMonoBehaviour<AudioController>.Instance.PlayOneShotSfx(Globals.SfxMenuExit, null);
            // The input lock lasts as long as the exit tween, so no other menu input is read while
            // it runs.
            float secondPerFrame = LeanTweenHelper.ConvertFrameToSeconds(24, 30);
            UIController.instance.SetLockInputDuration(secondPerFrame);
            LeanTween.moveLocalX(rootObject, 0f, secondPerFrame).setEase(LeanTweenType.easeInOutQuint);

            // The menu closes after 0.1 seconds, while the tween and the border animation are
            // still running.
            LeanTween.delayedCall(0.1f, () =>
            {
                InputSystem.InputMapper.Instance.ForceAxisUp();
                UIController.instance.CloseMenu();
            });

            PlayBorderBoxAnimation(true);
        }

        private void OnClickSelectCharacterButton()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.CharacterSelection))
            {
                return;
            }
            switch (ConstantData.UnlockedCharacter[_index])
            {
                case true:
                    // The lock here has no timed release, unlike the timed lock used on exit.
                    UIController.instance.SetIsLockInput(true);
                    SingletonMonoBehaviour<AudioController>.Instance.PlayOneShotSfx(Globals.SfxMenuToWeaponSelection, null);
                    // The selected index becomes the chosen character through a cast, which relies
                    // on button order matching the enum.
                    ConstantData.CharacterEnum = (PlayerCharacterEnum)_index;
                    UIController.instance.ShowMenu(UIType.WeaponSelection, true);
                    weaponSelectionMenuController.ShowDisplay();
                    float secondPerFrame = LeanTweenHelper.ConvertFrameToSeconds(10, 30);
                    // Fades this menu's CanvasGroup from fully visible to invisible while the
                    // weapon selection menu comes up.
                    LeanTween.value(gameObject, 1f, 0f, secondPerFrame).setOnUpdate((float alpha) =>
                    {
                        gameObject.GetComponent<CanvasGroup>().alpha = alpha;
                    }).setEase(LeanTweenType.easeInOutQuint);
                    break;
                default:
                    // A locked character only logs; no sound plays and the selection does not
                    // change.
                    Debug.Log("LOCKED");
                    break;
            }
        }
    }
}
