/*
 * The tavern menu. Start wires the buttons and builds one selectable entry per character.
 * ShowDisplay opens the root, plays entrance tweens and picks the shop or upgrade tab from the
 * tavern level. Keyboard or pad input comes through TavernInputHandler, which Update polls only
 * while UIController has not locked the Tavern menu. Button listeners call the same handlers,
 * which check that lock and _isShowUnlockPanel themselves or through a method they call. Buying a
 * character or upgrading the tavern changes the shared ConstantData values (gold, building levels,
 * unlocked characters), refreshes the views and saves. TeardownDisplay locks input again, clears
 * the "new" tags and saves.
 */
using System.Collections;
using System.Collections.Generic;
using AudioSystem;
using InputSystem;
using MenuSystem.Bestiary.PlayerCharacter;
using MenuSystem.BuildingHub.Tavern;
using PlayerSystem;
using SaveSystem;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace MenuSystem.BuildingHub
{
    /// <summary>
    /// Menu for the tavern. The shop tab (0) lists one entry per character, unlocked with gold once
    /// the tavern reaches the character's building requirement, and shows the unlock panel after
    /// a purchase; the upgrade tab (1) spends resources to level up the tavern. _index is the
    /// selected entry, which is also the character index.
    /// </summary>
    public class TavernController : MonoBehaviour, IMenuUI, IButtonOwner
    {
        /// <summary>
        /// Switched on in ShowDisplay and off in Start and TeardownDisplay, so the whole menu is
        /// hidden between visits.
        /// </summary>
        [Header("Root Object")]
        [SerializeField] private GameObject rootObject;

        [Header("Panel")]
        [SerializeField] private GameObject shopPanel;
        /// <summary>
        /// Parent under which GenerateButton instantiates one character entry per enum value.
        /// </summary>
        [SerializeField] private Transform characterRootTransform;
        /// <summary>
        /// Must carry a TavernCharacterController and a Button, since GenerateButton fetches both
        /// from each instance.
        /// </summary>
        [SerializeField] private GameObject characterPrefab;
        /// <summary>
        /// Shown after a successful purchase. It gets CloseUnlockPanel as its close callback.
        /// </summary>
        [SerializeField] private UnlockPanelController unlockPanelController;
        [Space]
        [SerializeField] private GameObject upgradePanel;

        [Header("Buttons")]
        [SerializeField] private Button buildButton;
        [SerializeField] private Button shopTabButton;
        [SerializeField] private Button upgradeTabButton;
        /// <summary>
        /// Up and down move the shop selection by -1 and +1, and OnVertical wraps at both ends.
        /// </summary>
        [SerializeField] private Button upArrow;
        [SerializeField] private Button downArrow;
        /// <summary>
        /// Both left and right call OnToggleTabButton. With only two tabs, either one switches to
        /// the other tab.
        /// </summary>
        [SerializeField] private Button leftArrow;
        [SerializeField] private Button rightArrow;

        [Header("Resource")]
        [SerializeField] private GameObject resourceRootObject;
        [SerializeField] private Text requiredWood;
        [SerializeField] private Text requiredIron;
        [SerializeField] private Text requiredGold;
        [SerializeField] private Text ownedWood;
        [SerializeField] private Text ownedIron;
        [SerializeField] private Text ownedGold;
        /// <summary>
        /// Shows the same gold amount as ownedGold, for the shop tab.
        /// </summary>
        [SerializeField] private Text ownedGoldInShop;
        /// <summary>
        /// Applied to a required wood, iron or gold amount when the owned amount covers it.
        /// Otherwise resourceUnUpgradableColor is used.
        /// </summary>
        [SerializeField] private Color resourceUpgradableColor;
        [SerializeField] private Color resourceUnUpgradableColor;

        [Header("Description")]
        [SerializeField] private RectTransform verticalLayoutGroup;
        [SerializeField] private Text buildingNameText;
        [SerializeField] private Text levelText;
        [SerializeField] private Text currentEffectText;
        [SerializeField] private Text nextLevelEffect;

        [Header("Tween Object")]
        [SerializeField] private Image backgroundAlpha;
        [SerializeField] private Image backgroundImage;
        [SerializeField] private GameObject buildingNameBar;
        [SerializeField] private GameObject resourceBar;
        [SerializeField] private CanvasGroup borderCanvasGroup;
        [SerializeField] private CanvasGroup resourceCanvasGroup;
        [SerializeField] private RectTransform leftProps;
        [SerializeField] private RectTransform rightProps;
        /// <summary>
        /// These images double as buttons: prevBuilding opens the town hall and nextBuilding the
        /// windmill, through OnClickLeftRightArrow. They fade in only on an animated show.
        /// </summary>
        [SerializeField] private Image prevBuilding;
        [SerializeField] private Image nextBuilding;

        /// <summary>
        /// Fetched in Awake, given this controller in Start and polled from Update.
        /// </summary>
        private TavernInputHandler _inputHandler;

        /// <summary>
        /// Filled in enum order by GenerateButton, so a list position is also the character index.
        /// </summary>
        private List<ISelectable> _allButtons = new List<ISelectable>();
        private int _index = 0;
        /// <summary>
        /// 0 is the shop tab and 1 is the upgrade tab. TweenObject and OnClickTabButton set it.
        /// </summary>
        private int _tabIndex = 0;
        /// <summary>
        /// While the unlock panel is up, confirm and back only close it and other input is
        /// ignored.
        /// </summary>
        private bool _isShowUnlockPanel;

        /// <summary>
        /// Needs a TavernInputHandler on the same GameObject. It runs before Start, so
        /// _inputHandler exists when Setup is called.
        /// </summary>
        private void Awake()
        {
            _inputHandler = GetComponent<TavernInputHandler>();
        }

        private void Start()
        {
            _inputHandler.Setup(this);

            // The menu stays hidden until ShowDisplay is called.
            rootObject.SetActive(false);

            buildButton.onClick.AddListener(OnBuildButtonClick);
            // Tab clicks pass false, so they respect the input lock and the unlock panel.
            shopTabButton.onClick.AddListener(() => OnClickTabButton(0, false));
            upgradeTabButton.onClick.AddListener(() => OnClickTabButton(1, false));

            // -1 leads to the town hall and +1 to the windmill. See OnClickLeftRightArrow.
            prevBuilding.GetComponent<Button>().onClick.AddListener(() => OnClickLeftRightArrow(-1));
            nextBuilding.GetComponent<Button>().onClick.AddListener(() => OnClickLeftRightArrow(1));

            upArrow.onClick.AddListener(() => OnVertical(-1));
            downArrow.onClick.AddListener(() => OnVertical(1));

            leftArrow.onClick.AddListener(OnToggleTabButton);
            rightArrow.onClick.AddListener(OnToggleTabButton);

            // Runs last, and _index starts at 0, so the first character entry starts selected.
            GenerateButton();
        }

        /// <summary>
        /// One entry per PlayerCharacterEnum value, described by the character data of the same
        /// index.
        /// </summary>
        private void GenerateButton()
        {
            // The enum's member count sets the entry count. GetPlayerCharacterDescriptionData must
            // return data for every index from 0 to that count minus one.
            for (int i = 0; i < System.Enum.GetValues(typeof(PlayerCharacterEnum)).Length; i++)
            {
                PlayerCharacterData characterData = PlayerDataManager.Instance.GetPlayerCharacterDescriptionData(i);

                // The new instance is parented under characterRootTransform, so the layout there
                // orders the entries.
                var characterButton = Instantiate(characterPrefab, characterRootTransform).GetComponent<TavernCharacterController>();
                characterButton.name = ((PlayerCharacterEnum)i).ToString();
                characterButton.SetupButtonData((PlayerCharacterEnum)i, characterData.characterSprite, characterData.characterName,
                    characterData.characterSummaryDescription, characterData.characterCost.ToString());
                // Hands the entry its index and this controller as its IButtonOwner.
                characterButton.Setup(i, this);

                // A fresh local per iteration, so each listener keeps its own index.
                int targetIndex = i;
                characterButton.GetComponent<Button>().onClick.AddListener(() => OnClickBuyCharacter(targetIndex));

                _allButtons.Add(characterButton);
                // Each entry starts unselected. The entry at _index is selected once after the
                // loop, so exactly one is highlighted.
                _allButtons[i].SetUnSelected();
            }

            _allButtons[_index].SetSelected();
        }

        /// <summary>
        /// Order matters here. Owned resources are written first. TweenObject then picks the tab
        /// and may already run TweenUpgradeMenu, which also calls UpdateDisplay. The final
        /// UpdateDisplay call fills the description and costs on either tab.
        /// </summary>
        public void ShowDisplay(bool isPlayStartAnimation)
        {
            rootObject.SetActive(true);
            ConstantData.currentBuildingIndex = 1;

            UpdateResourceDisplay();
            TweenObject(isPlayStartAnimation);
            UpdateDisplay(false);
        }

        /// <summary>
        /// The border/resource fade, the tab choice and the prop slide run on every show. The
        /// background fill, the name bar and the prev/next arrows animate only when isPlayAnimation
        /// is true.
        /// </summary>
        private void TweenObject(bool isPlayAnimation)
        {
            if (isPlayAnimation)
            {
                backgroundAlpha.color = Color.clear;
                // Only the RGB of the parsed colour is used. The tween target replaces its alpha
                // with 0.85.
                ColorUtility.TryParseHtmlString("#100B17", out Color hexToColor);

                LeanTween.color(backgroundAlpha.GetComponent<RectTransform>(), new Color(hexToColor.r, hexToColor.g, hexToColor.b, 0.85f), LeanTweenHelper.ConvertFrameToSeconds(5, 30));
                // The background image's fillAmount grows from 0 to 1, revealing it progressively.
                LeanTween.value(gameObject, 0, 1, LeanTweenHelper.ConvertFrameToSeconds(7, 30)).setOnUpdate((float fill) =>
                {
                    backgroundImage.fillAmount = fill;
                }).setEase(LeanTweenType.easeOutExpo);

                // The name bar collapses to zero width and scales back to full width after a short
                // delay.
                buildingNameBar.transform.localScale = new Vector2(0, 1);
                LeanTween.scaleX(buildingNameBar, 1, LeanTweenHelper.ConvertFrameToSeconds(4, 30)).setDelay(LeanTweenHelper.ConvertFrameToSeconds(4, 30)).setEase(LeanTweenType.easeOutExpo);
            }

            // Both groups are set to zero alpha before the delayed fade starts, so they stay
            // hidden during the delay.
            borderCanvasGroup.alpha = 0f;
            resourceCanvasGroup.alpha = 0f;
            LeanTween.value(gameObject, 0, 1, LeanTweenHelper.ConvertFrameToSeconds(11, 30)).setDelay(LeanTweenHelper.ConvertFrameToSeconds(5, 30)).setOnUpdate((float alpha) =>
            {
                borderCanvasGroup.alpha = alpha;
                resourceCanvasGroup.alpha = alpha;
            }).setEase(LeanTweenType.easeOutExpo).setOnComplete(() =>
            {
                // Input is unlocked only after the border and resource fade.
                UIController.instance.SetIsLockInput(false);
            });

            // Nothing can be unlocked before the tavern is built, so a level-0 tavern opens on
            // the upgrade tab.
            _tabIndex = ConstantData.BuildingLevel[(int)BuildingTypeEnum.Tavern] > 0 ? 0 : 1;
            // TweenShopMenu and TweenUpgradeMenu get true here, so neither starts its own fade or
            // unlock. The fade above handles the unlock.
            if (ConstantData.BuildingLevel[(int)BuildingTypeEnum.Tavern] > 0)
            {
                TweenShopMenu(true);
            }
            else
            {
                TweenUpgradeMenu(true);
            }

            // Left Prop
            Transform leftPropTransform = leftProps.transform;
            // The start positions are the props' current resting positions. The end positions
            // shift them by leftProps' rect width: to the right for the left prop and to the left
            // for the right prop.
            Vector3 startPositionLeftProps = leftPropTransform.position;
            Vector2 endPositionLeftProps = new Vector2(startPositionLeftProps.x + leftProps.rect.width, startPositionLeftProps.y);
            leftPropTransform.position = startPositionLeftProps;

            Image leftPropsImage = leftProps.GetComponent<Image>();
            // Keeps the image's own RGB and zeroes only the alpha, so the fade restores the
            // authored tint.
            Color leftPropsAlphaZero = leftPropsImage.color;
            leftPropsAlphaZero = new Color(leftPropsAlphaZero.r, leftPropsAlphaZero.g, leftPropsAlphaZero.b, 0f);
            leftPropsImage.color = leftPropsAlphaZero;

            // Right Prop
            Transform rightPropTransform = rightProps.transform;
            Vector3 startPositionRightProps = rightPropTransform.position;
            Vector2 endPositionRightProps = new Vector2(startPositionRightProps.x - leftProps.rect.width, startPositionRightProps.y);
            rightPropTransform.position = startPositionRightProps;

            Image rightPropsImage = rightProps.GetComponent<Image>();
            Color rightPropsAlphaZero = rightPropsImage.color;
            rightPropsAlphaZero = new Color(rightPropsAlphaZero.r, rightPropsAlphaZero.g, rightPropsAlphaZero.b, 0f);
            rightPropsImage.color = rightPropsAlphaZero;

            // The lerp parameter is 1 - time, so at time 0 each prop sits at its offset end
            // position. At time 1 it is back at its start position, with full alpha.
            LeanTween.value(gameObject, 0f, 1f, LeanTweenHelper.ConvertFrameToSeconds(7, 30)).setDelay(LeanTweenHelper.ConvertFrameToSeconds(5, 30)).setOnUpdate((float time) =>
            {
                // The props slide back from one rect width outward while fading in.
                leftProps.transform.position = Vector2.Lerp(startPositionLeftProps, endPositionLeftProps, 1f - time);
                leftPropsImage.color = new Color(leftPropsAlphaZero.r, leftPropsAlphaZero.g, leftPropsAlphaZero.b, time);

                rightProps.transform.position = Vector2.Lerp(startPositionRightProps, endPositionRightProps, 1f - time);
                rightPropsImage.color = new Color(rightPropsAlphaZero.r, rightPropsAlphaZero.g, rightPropsAlphaZero.b, time);
            }).setEase(LeanTweenType.easeOutExpo);

            if (isPlayAnimation)
            {
                // Both arrow images drop to zero alpha, then fade back over a short tween that
                // starts together with the prop slide.
                Color leftArrowAlphaZero = prevBuilding.color;
                leftArrowAlphaZero = new Color(leftArrowAlphaZero.r, leftArrowAlphaZero.g, leftArrowAlphaZero.b, 0f);
                prevBuilding.color = leftArrowAlphaZero;

                Color rightArrowAlphaZero = nextBuilding.color;
                rightArrowAlphaZero = new Color(rightArrowAlphaZero.r, rightArrowAlphaZero.g, rightArrowAlphaZero.b, 0f);
                nextBuilding.color = rightArrowAlphaZero;

                LeanTween.value(gameObject, 0f, 1f, LeanTweenHelper.ConvertFrameToSeconds(3, 30)).setDelay(LeanTweenHelper.ConvertFrameToSeconds(5, 30)).setOnUpdate((float alpha) =>
                {
                    prevBuilding.color = new Color(leftArrowAlphaZero.r, leftArrowAlphaZero.g, leftArrowAlphaZero.b, alpha);
                    nextBuilding.color = new Color(rightArrowAlphaZero.r, rightArrowAlphaZero.g, rightArrowAlphaZero.b, alpha);
                }).setEase(LeanTweenType.easeOutExpo);
            }
        }

        /// <summary>
        /// The active tab button is fully opaque and the other is dimmed to 0.28 alpha.
        /// </summary>
        private void TweenShopMenu(bool isOnShowFirstTime)
        {
            shopTabButton.GetComponent<Image>().color = new Color(1, 1, 1, 1);
            upgradeTabButton.GetComponent<Image>().color = new Color(1, 1, 1, 0.28f);
            shopPanel.SetActive(true);
            upgradePanel.SetActive(false);

            // On first show the entrance tween in TweenObject unlocks input instead.
            if (!isOnShowFirstTime)
            {
                CanvasGroup shopPanelCanvas = shopPanel.GetComponent<CanvasGroup>();
                shopPanelCanvas.alpha = 0f;
                LeanTween.value(gameObject, 0f, 1f, LeanTweenHelper.ConvertFrameToSeconds(5, 30)).setOnUpdate((float alpha) =>
                {
                    shopPanelCanvas.alpha = alpha;
                }).setEase(LeanTweenType.easeOutExpo).setOnComplete(() =>
                {
                    UIController.instance.SetIsLockInput(false);
                });
            }

            // Recomputed on every shop show, so sold-out, lock, price and "new" states reflect the
            // current gold and tavern level.
            UpdateButtonStatus();
        }

        /// <summary>
        /// Mirrors TweenShopMenu for the upgrade tab. It also replays the resource bar's scale-in
        /// each time the tab opens.
        /// </summary>
        private void TweenUpgradeMenu(bool isOnShowFirstTime)
        {
            shopTabButton.GetComponent<Image>().color = new Color(1, 1, 1, 0.28f);
            upgradeTabButton.GetComponent<Image>().color = new Color(1, 1, 1, 1);
            shopPanel.SetActive(false);
            upgradePanel.SetActive(true);

            if (!isOnShowFirstTime)
            {
                CanvasGroup upgradePanelCanvas = upgradePanel.GetComponent<CanvasGroup>();
                upgradePanelCanvas.alpha = 0f;
                LeanTween.value(gameObject, 0f, 1f, LeanTweenHelper.ConvertFrameToSeconds(5, 30)).setOnUpdate((float alpha) =>
                {
                    upgradePanelCanvas.alpha = alpha;
                }).setEase(LeanTweenType.easeOutExpo).setOnComplete(() =>
                {
                    UIController.instance.SetIsLockInput(false);
                });
            }

            // The resource bar collapses to zero width and grows back after a short delay.
            resourceBar.transform.localScale = new Vector2(0, 1);
            LeanTween.scaleX(resourceBar, 1, LeanTweenHelper.ConvertFrameToSeconds(4, 30)).setDelay(LeanTweenHelper.ConvertFrameToSeconds(3, 30)).setEase(LeanTweenType.easeOutExpo);

            UpdateDisplay(false);
        }
        /// <summary>
        /// Bought characters show sold out, characters above the tavern level show the lock, and
        /// the "new" tag marks characters that a tavern upgrade made available since the last
        /// visit.
        /// </summary>
        private void UpdateButtonStatus()
        {
            // Read once per refresh and compared with each character's building requirement.
            int tavernLevel = ConstantData.BuildingLevel[(int)BuildingTypeEnum.Tavern];

            for (int i = 0; i < _allButtons.Count; i++)
            {
                var characterButton = _allButtons[i].GameObject().GetComponent<TavernCharacterController>();
                PlayerCharacterData characterData = PlayerDataManager.Instance.GetPlayerCharacterDescriptionData(characterButton.GetCharacterEnum());

                // UnlockedCharacter is indexed by the character enum value.
                bool isBought = ConstantData.UnlockedCharacter[(int)characterButton.GetCharacterEnum()];
                bool isLocked = tavernLevel < characterData.characterBuildingLevelRequirement;

                // The current selection is passed along with the enabled state.
                characterButton.SetEnable(!isBought, _index);
                characterButton.SetLocked(isLocked);
                // True when the character is affordable. For example, a cost of 300 with 500 gold
                // gives true, and with 200 gold gives false.
                characterButton.SetPriceColor(characterData.characterCost <= ConstantData.ResourceAmountGold);
                // The flag is looked up by the character's building-level requirement, not by the
                // character. All characters that need the same tavern level share one flag. For
                // example, flag [2] tags every unbought character whose requirement is 2, once the
                // tavern is at level 2 or higher.
                characterButton.SetNewTag(!isBought && !isLocked && ConstantData.IsUnlockCharacterFirstTime[characterData.characterBuildingLevelRequirement]);
            }
        }

        /// <summary>
        /// Fills the upgrade panel: costs and build button when not at max level, the name, the
        /// level text, and the current and next effect texts. It then schedules a layout rebuild
        /// and refreshes the owned amounts.
        /// </summary>
        private void UpdateDisplay(bool isRequiredResetIndex)
        {
            var manager = BuildingDataManager.Instance;
            var tavernData = manager.GetBuildingData(BuildingTypeEnum.Tavern);
            int currentLevel = ConstantData.BuildingLevel[(int)BuildingTypeEnum.Tavern];
            bool isBuildingMaxLevel = manager.IsBuildingMaxLevel(BuildingTypeEnum.Tavern);

            // At max level there is nothing left to pay for, so the cost row and build button are
            // hidden.
            resourceRootObject.SetActive(!isBuildingMaxLevel);
            buildButton.gameObject.SetActive(!isBuildingMaxLevel);

            if (!isBuildingMaxLevel)
            {
                bool enoughResourceToBuild = manager.IsHaveEnoughResourceToBuild(BuildingTypeEnum.Tavern);
                // When resources fall short, the button is disabled, made non-interactable and
                // greyed out together with two of its child images.
                buildButton.gameObject.GetComponent<Button>().enabled = enoughResourceToBuild;

                ColorUtility.TryParseHtmlString("#2C2C2C", out Color hexToColor);
                buildButton.GetComponent<Image>().color = enoughResourceToBuild ? Color.white : hexToColor;
                // GetComponentsInChildren includes the button's own Image at [0]. Indices [1] and
                // [2] are the next two Images found below it, so the button needs at least two
                // child Images.
                buildButton.GetComponentsInChildren<Image>()[1].color = enoughResourceToBuild ? Color.white : hexToColor;
                buildButton.GetComponentsInChildren<Image>()[2].color = enoughResourceToBuild ? Color.white : hexToColor;

                buildButton.GetComponent<Button>().interactable = enoughResourceToBuild;

                // Entry N of the requirement array is the cost of going from level N to N + 1.
                BuildingResourceRequirement requirement = tavernData.BuildingResourceRequirementForEachLevel[currentLevel];
                requiredWood.text = requirement.RequiredWood.ToString();
                // Each cost turns red-state only when owned is below required. For example, 50
                // wood required with 40 owned gives resourceUnUpgradableColor, and 50 owned gives
                // resourceUpgradableColor.
                requiredWood.color = ConstantData.ResourceAmountWood < requirement.RequiredWood ? resourceUnUpgradableColor : resourceUpgradableColor;

                requiredIron.text = requirement.RequiredIron.ToString();
                requiredIron.color = ConstantData.ResourceAmountIron < requirement.RequiredIron ? resourceUnUpgradableColor : resourceUpgradableColor;

                requiredGold.text = requirement.RequiredGold.ToString();
                requiredGold.color = ConstantData.ResourceAmountGold < requirement.RequiredGold ? resourceUnUpgradableColor : resourceUpgradableColor;
            }

            buildingNameText.text = tavernData.buildingName;

            // Cleared first because the loop below appends.
            currentEffectText.text = string.Empty;
            if (currentLevel == 0)
            {
                currentEffectText.text = "Level 0 : This building has no effect yet.";
            }
            else
            {
                // Every description already reached, joined by newlines with no trailing one.
                for (int i = 0; i < currentLevel; i++)
                {
                    currentEffectText.text += tavernData.UpgradeDescription[i];
                    // For example, at level 2 the text is UpgradeDescription[0] + "\n" +
                    // UpgradeDescription[1].
                    if (i < currentLevel - 1)
                    {
                        currentEffectText.text += "\n";
                    }
                }
            }

            if (isBuildingMaxLevel)
            {
                // The denominator is the number of per-level requirement entries. For example, a
                // three-entry array at level 3 reads " Level 3/3 – MAXED OUT".
                levelText.text = " Level " + currentLevel.ToString() + "/" + tavernData.BuildingResourceRequirementForEachLevel.Length.ToString() + " – MAXED OUT";
                nextLevelEffect.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                levelText.text = " Level " + currentLevel.ToString() + "/" + tavernData.BuildingResourceRequirementForEachLevel.Length.ToString();
                // The next-effect block is hidden at max level and shown again here, so a later
                // refresh restores it.
                nextLevelEffect.transform.parent.gameObject.SetActive(true);
                nextLevelEffect.text = string.Empty;

                // Lists every description from the current level to the end, each with a trailing
                // newline. For example, at level 1 with three descriptions, entries [1] and [2]
                // are shown.
                for (int i = currentLevel; i < tavernData.UpgradeDescription.Length; i++)
                {
                    nextLevelEffect.text += $"{tavernData.UpgradeDescription[i]}\n";
                }
            }

            // Deferred to the end of the frame so the layout is rebuilt after the new text sizes
            // are known.
            StartCoroutine(ForceRefreshCanvas(verticalLayoutGroup.transform as RectTransform));

            UpdateResourceDisplay();
        }

        /// <summary>
        /// Waits for the end of the frame, then forces an immediate layout rebuild of the given
        /// rect.
        /// </summary>
        IEnumerator ForceRefreshCanvas(RectTransform rectTransform)
        {
            yield return new WaitForEndOfFrame();
            LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
        }

        /// <summary>
        /// Writes the owned amounts only. The required amounts and their colours are set in
        /// UpdateDisplay.
        /// </summary>
        private void UpdateResourceDisplay()
        {
            ownedWood.text = ConstantData.ResourceAmountWood.ToString();
            ownedIron.text = ConstantData.ResourceAmountIron.ToString();
            ownedGold.text = ConstantData.ResourceAmountGold.ToString();
            ownedGoldInShop.text = ConstantData.ResourceAmountGold.ToString();
        }

        /// <summary>
        /// While the Tavern menu is input-locked, the handler is not polled, so no keyboard or pad
        /// action reaches the handlers.
        /// </summary>
        private void Update()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.Tavern))
            {
                return;
            }

            _inputHandler.HandleInput();
        }

        /// <summary>
        /// The selection moves only on the shop tab and while no unlock panel is open.
        /// </summary>
        public void OnVertical(int indexChange)
        {
            if (_tabIndex == 1 || _isShowUnlockPanel)
            {
                // on upgrade tab or behind the unlock panel
                return;
            }

            // Wraps both ways: with 5 characters, entry 0 and -1 give entry 4.
            int newIndex = (_index + indexChange + _allButtons.Count) % _allButtons.Count;
            SelectButtonWithIndex(newIndex);
        }

        /// <summary>
        /// Deselects the old entry before selecting the new one, so only one entry stays
        /// highlighted.
        /// </summary>
        public void SelectButtonWithIndex(int index)
        {
            // Re-selecting the current entry is ignored, so hovering it does not replay the sound.
            if (UIController.instance.IsMenuInputLocked(UIType.Tavern) || _isShowUnlockPanel || _index == index)
            {
                return;
            }

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuHover);

            _allButtons[_index].SetUnSelected();
            _index = index;
            _allButtons[_index].SetSelected();
        }

        /// <summary>
        /// The current menu is closed and the neighbouring building's menu is shown with false
        /// passed in.
        /// </summary>
        public void OnClickLeftRightArrow(int changeIndex)
        {
            if (UIController.instance.IsMenuInputLocked(UIType.Tavern) || _isShowUnlockPanel)
            {
                return;
            }

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuEnter);

            UIController.instance.CloseMenu();
            // The tavern sits between the town hall on its left and the windmill on its right.
            UIController.instance.ShowMenu(changeIndex < 0 ? UIType.TownHall : UIType.Windmill, false);
        }

        /// <summary>
        /// Flips between the tabs: (0 + 1) % 2 = 1 and (1 + 1) % 2 = 0.
        /// </summary>
        public void OnToggleTabButton()
        {
            int toggleTabButton = (_tabIndex + 1) % 2;
            OnClickTabButton(toggleTabButton, false);
        }

        /// <summary>
        /// isIgnoreLockInput bypasses the lock and unlock-panel check. Every caller here passes
        /// false.
        /// </summary>
        private void OnClickTabButton(int tabIndex, bool isIgnoreLockInput)
        {
            if ((UIController.instance.IsMenuInputLocked(UIType.Tavern) || _isShowUnlockPanel) && !isIgnoreLockInput)
            {
                return;
            }

            // A level-0 tavern keeps the upgrade tab; choosing the open tab does nothing.
            if (_tabIndex == tabIndex || ConstantData.BuildingLevel[(int)BuildingTypeEnum.Tavern] <= 0)
            {
                return;
            }

            // The tab index is set before the tween, so a repeat request for the same tab is
            // rejected above.
            _tabIndex = tabIndex;

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuEnter);

            // The fade's OnComplete in TweenShopMenu or TweenUpgradeMenu unlocks input again.
            UIController.instance.SetIsLockInput(true);
            switch (_tabIndex)
            {
                case 0:
                    TweenShopMenu(false);
                    break;
                case 1:
                    TweenUpgradeMenu(false);
                    break;
            }
        }

        /// <summary>
        /// While the unlock panel is open, confirm only closes it. Otherwise it either buys on the
        /// shop tab or upgrades on the upgrade tab.
        /// </summary>
        public void OnConfirmSelectedButton()
        {
            if (_isShowUnlockPanel)
            {
                CloseUnlockPanel();
                return;
            }

            if (_tabIndex == 0)
            {
                // Confirming invokes the entry's own onClick, so keyboard confirm follows the same
                // purchase path as a mouse click.
                _allButtons[_index].GameObject().GetComponent<Button>().onClick.Invoke();
            }
            else
            {
                OnBuildButtonClick();
            }
        }

        /// <summary>
        /// The lock is checked before the unlock panel. A locked menu ignores back entirely, an
        /// open panel is closed first, and only then does back leave for the building hub.
        /// </summary>
        public void OnBackToTownClick()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.Tavern))
            {
                return;
            }

            if (_isShowUnlockPanel)
            {
                CloseUnlockPanel();
                return;
            }

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuExit);

            UIController.instance.CloseMenu();
            UIController.instance.ShowMenu(UIType.BuildingHub, false);
        }

        /// <summary>
        /// Refusals play the disabled sound and are checked in order: input lock, max level,
        /// missing resources.
        /// </summary>
        private void OnBuildButtonClick()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.Tavern))
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            if (BuildingDataManager.Instance.IsBuildingMaxLevel(BuildingTypeEnum.Tavern))
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            if (!BuildingDataManager.Instance.IsHaveEnoughResourceToBuild(BuildingTypeEnum.Tavern))
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuSelect);
            // Spends the resources, then raises the level. The menu and shop states are refreshed
            // after both changes.
            BuildingDataManager.Instance.ReduceResourceForBuild(BuildingTypeEnum.Tavern);
            BuildingDataManager.Instance.UpgradeBuilding(BuildingTypeEnum.Tavern);
            UpdateDisplay(false);
            // A new tavern level can lift the lock of more characters.
            UpdateButtonStatus();

            // Refreshes the hub's tavern sprite and resource display for the new level and spent
            // resources, then saves.
            UIController.instance.UpdateBuildingSprite(BuildingTypeEnum.Tavern);
            UIController.instance.UpdateBuildingResourceDisplay();
            SaveController.Instance.Save();
        }

        /// <summary>
        /// Unlocks the character for gold and shows it on the unlock panel: refused when already
        /// unlocked, while the tavern is below the character's building requirement, or without
        /// enough gold.
        /// </summary>
        private void OnClickBuyCharacter(int index)
        {
            if (UIController.instance.IsMenuInputLocked(UIType.Tavern) || _isShowUnlockPanel)
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            SelectButtonWithIndex(index);

            var characterButton = _allButtons[_index].GameObject().GetComponent<TavernCharacterController>();
            int characterIndex = (int)characterButton.GetCharacterEnum();
            PlayerCharacterData characterData = PlayerDataManager.Instance.GetPlayerCharacterDescriptionData(characterIndex);

            if (ConstantData.UnlockedCharacter[characterIndex])
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            if (ConstantData.BuildingLevel[(int)BuildingTypeEnum.Tavern] < characterData.characterBuildingLevelRequirement)
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            if (ConstantData.ResourceAmountGold < characterData.characterCost)
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            // For example, a 300-gold character with 500 gold owned leaves 200.
            ConstantData.ResourceAmountGold -= characterData.characterCost;
            ConstantData.UnlockedCharacter[characterIndex] = true;

            // Gold, the sold-out state and the hub's resource display are refreshed, then the
            // progress is saved, all before the panel appears.
            UpdateResourceDisplay();
            UpdateButtonStatus();
            UIController.instance.UpdateBuildingResourceDisplay();
            SaveController.Instance.Save();

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuSelect);

            // Input stays locked until the panel has opened; the panel's own button closes it.
            _isShowUnlockPanel = true;
            UIController.instance.SetIsLockInput(true);
            unlockPanelController.ShowDisplay(characterData.characterSprite, characterData.characterName, CloseUnlockPanel);
        }

        /// <summary>
        /// Ignored while input is locked and when no panel is open, so a repeated close does
        /// nothing.
        /// </summary>
        private void CloseUnlockPanel()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.Tavern) || !_isShowUnlockPanel)
            {
                return;
            }

            // The flag is cleared before hiding the panel, so shop input and navigation work again
            // right away.
            _isShowUnlockPanel = false;
            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuSelect);
            unlockPanelController.HideDisplay();
        }

        /// <summary>
        /// Runs when the menu closes. It hides the root, clears the "new" flags and saves.
        /// </summary>
        public void TeardownDisplay()
        {
            // Input stays locked while the menu is hidden; the next screen's tween unlocks it.
            UIController.instance.SetIsLockInput(true);

            rootObject.SetActive(false);

            // The "new" tags have been seen, so they stop showing on the next visit.
            System.Array.Clear(ConstantData.IsUnlockCharacterFirstTime, 0, ConstantData.IsUnlockCharacterFirstTime.Length);

            // Calls InputMapper's ForceAxisUp 0.1 seconds after teardown.
            LeanTween.delayedCall(0.1f, () => InputMapper.Instance.ForceAxisUp());

            // Saving runs after the "new" flags are cleared.
            SaveController.Instance.Save();
        }
    }
}
