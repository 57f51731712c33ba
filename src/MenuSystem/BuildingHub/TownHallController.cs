/*
 * Drives the town hall menu, which has two tabs: a shop that sells permanent upgrades level by
 * level for gold, and an upgrade panel that spends wood, iron and gold to raise the town hall's
 * own level. Start wires the buttons and builds one row and one node per upgrade asset half a
 * second later. After that, ShowDisplay refreshes every display, plays the entrance tweens and
 * picks the opening tab. Update passes input to TownHallInputHandler only while UIController has
 * not locked this menu, and the tweens unlock it when they finish. Buying, building and refunding
 * change the shared ConstantData levels and resources, redraw the panels, then save.
 */
using System.Collections;
using System.Collections.Generic;
using AudioSystem;
using DataManagerSystem;
using InputSystem;
using ItemSystem;
using MenuSystem.BuildingHub.TownHall;
using SaveSystem;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace MenuSystem.BuildingHub
{
    /// <summary>
    /// Menu for the town hall. The shop tab (0) lists one progression row per permanent upgrade,
    /// bought level by level with gold; each level needs the town hall at least at that level. The
    /// upgrade tab (1) spends resources to level up the town hall. _index is the selected row.
    /// </summary>
    public class TownHallController : MonoBehaviour, IMenuUI, IButtonOwner
    {
        /// <summary>
        /// Hidden in Start and TeardownDisplay and shown in ShowDisplay; the whole menu lives under
        /// it.
        /// </summary>
        [Header("Root Object")]
        [SerializeField] private GameObject rootObject;

        [Header("Panel")]
        [SerializeField] private GameObject shopPanel;
        /// <summary>
        /// Parent of the rows that GenerateDisplay instantiates, one per permanent upgrade asset.
        /// </summary>
        [SerializeField] private Transform progressionRootTransform;
        /// <summary>
        /// Must carry a ProgressionDisplayController, since GenerateDisplay and the row lookups
        /// fetch that component from each instance.
        /// </summary>
        [SerializeField] private GameObject progressionDisplayPrefab;
        /// <summary>
        /// Parent of the position nodes, which are created alongside the rows and in the same
        /// order.
        /// </summary>
        [SerializeField] private Transform nodeRootTransform;
        [SerializeField] private GameObject nodePrefab;
        [Space]
        [SerializeField] private GameObject upgradePanel;

        [Header("Selected Upgrade")]
        [SerializeField] private Text upgradeNameText;
        [SerializeField] private Text upgradeDescriptionText;
        /// <summary>
        /// Hidden while the selected upgrade is at its last level, so no price shows for it.
        /// </summary>
        [SerializeField] private GameObject upgradePriceRoot;
        [SerializeField] private Text upgradePriceText;

        [Header("Buttons")]
        [SerializeField] private Button buildButton;
        [SerializeField] private Button refundButton;
        [SerializeField] private Button shopTabButton;
        [SerializeField] private Button upgradeTabButton;
        /// <summary>
        /// Up and down move the shop row selection and do nothing on the upgrade tab.
        /// </summary>
        [SerializeField] private Button upArrow;
        [SerializeField] private Button downArrow;
        /// <summary>
        /// Left and right both call OnToggleTabButton, since with two tabs either direction reaches
        /// the other one.
        /// </summary>
        [SerializeField] private Button leftArrow;
        [SerializeField] private Button rightArrow;

        [Header("Resource")]
        [SerializeField] private GameObject resourceRootObject;
        /// <summary>
        /// Required amounts for the next town hall level, coloured by whether the owned amount
        /// covers each one.
        /// </summary>
        [SerializeField] private Text requiredWood;
        [SerializeField] private Text requiredIron;
        [SerializeField] private Text requiredGold;
        [SerializeField] private Text ownedWood;
        [SerializeField] private Text ownedIron;
        [SerializeField] private Text ownedGold;
        /// <summary>
        /// Shows the same gold amount as ownedGold, on the shop panel, and is refreshed at the same
        /// time.
        /// </summary>
        [SerializeField] private Text ownedGoldInShop;
        /// <summary>
        /// Used when the owned amount is at least the required amount; resourceUnUpgradableColor is
        /// used when it falls short.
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
        /// Building arrows drawn as Images; Start fetches the Button on each one to switch to the
        /// neighbouring building menu.
        /// </summary>
        [SerializeField] private Image prevBuilding;
        [SerializeField] private Image nextBuilding;

        /// <summary>
        /// Taken from this GameObject in Awake, set up in Start and polled in Update.
        /// </summary>
        private TownHallInputHandler _inputHandler;

        /// <summary>
        /// Parallel to _nodes: entry i of both lists is the same upgrade, and _index addresses
        /// both.
        /// </summary>
        private List<ISelectable> _allButtons = new List<ISelectable>();
        private List<NodeController> _nodes = new List<NodeController>();
        /// <summary>
        /// Starts at 0 to match the row GenerateDisplay selects first; only SelectButtonWithIndex
        /// changes it.
        /// </summary>
        private int _index = 0;
        /// <summary>
        /// 0 is the shop tab and 1 is the upgrade tab; TweenObject resets it each time the menu is
        /// shown.
        /// </summary>
        private int _tabIndex = 0;

        private void Awake()
        {
            // Fetched in Awake so the handler exists before Start calls Setup on it.
            _inputHandler = GetComponent<TownHallInputHandler>();
        }

        private void Start()
        {
            _inputHandler.Setup(this);

            // The menu stays hidden until UIController calls ShowDisplay.
            rootObject.SetActive(false);

            buildButton.onClick.AddListener(OnBuildButtonClick);
            refundButton.onClick.AddListener(OnClickRefundAllPermanentUpgrade);
            // Tab clicks pass false for the ignore flag, so a click during a locked tween is
            // dropped.
            shopTabButton.onClick.AddListener(() => OnClickTabButton(0, false));
            upgradeTabButton.onClick.AddListener(() => OnClickTabButton(1, false));

            // Passing -1 opens the blacksmith and 1 opens the tavern, as OnClickLeftRightArrow
            // decides.
            prevBuilding.GetComponent<Button>().onClick.AddListener(() => OnClickLeftRightArrow(-1));
            nextBuilding.GetComponent<Button>().onClick.AddListener(() => OnClickLeftRightArrow(1));

            // -1 moves up one row and 1 moves down, with wrapping in OnVertical.
            upArrow.onClick.AddListener(() => OnVertical(-1));
            downArrow.onClick.AddListener(() => OnVertical(1));

            leftArrow.onClick.AddListener(OnToggleTabButton);
            rightArrow.onClick.AddListener(OnToggleTabButton);

            // The rows read the permanent bonus dictionary, which ItemDataManager fills in its own
            // Start, so they are built half a second later, as the temple does.
            LeanTween.delayedCall(.5f, GenerateDisplay);
        }

        /// <summary>
        /// One row and one position node per permanent upgrade asset, in the asset list order;
        /// row i, node i and _allButtons[i] stand for the same upgrade.
        /// </summary>
        private void GenerateDisplay()
        {
            PermanentBonusDetailScriptableObject[] permanentBonusDetails = ItemDataManager.Instance.GetPermanentBonusDetail();

            // There must be at least one asset, because entry 0 of both lists is selected after
            // the loop.
            for (int i = 0; i < permanentBonusDetails.Length; i++)
            {
                var row = Instantiate(progressionDisplayPrefab, progressionRootTransform).GetComponent<ProgressionDisplayController>();
                // Renames the instance after its bonus type, so each row is named by upgrade in
                // the hierarchy.
                row.name = permanentBonusDetails[i].bonusType.ToString();
                row.SetAppearance(permanentBonusDetails[i].bonusType);
                // The index passed here must equal the row's position in _allButtons, because
                // selecting and buying address rows by that index.
                row.Setup(i, this);

                _allButtons.Add(row);

                var node = Instantiate(nodePrefab, nodeRootTransform).GetComponent<NodeController>();
                // Every node starts unselected; only node 0 is switched on after the loop.
                node.SetSelected(false);
                _nodes.Add(node);
            }

            // The first row starts selected to match the initial _index of 0.
            _allButtons[0].SetSelected();
            _nodes[0].SetSelected(true);
        }

        public void ShowDisplay(bool isPlayStartAnimation)
        {
            rootObject.SetActive(true);
            // Marks the town hall as the current building, index 0, the first building of the hub.
            ConstantData.currentBuildingIndex = 0;

            // Needs the rows from GenerateDisplay, so it depends on running after the half-second
            // delay set in Start. TweenObject must come before UpdateDisplay because it chooses
            // _tabIndex and opens that tab.
            UpdateProgressionDisplays();
            UpdateResourceDisplay();
            TweenObject(isPlayStartAnimation);
            UpdateDisplay(false);
        }

        /// <summary>
        /// Plays the entrance. The background and name bar animate only when isPlayAnimation is
        /// true, and so do the building arrows. The border and resource fade, the tab choice and
        /// the props slide run on every show.
        /// </summary>
        private void TweenObject(bool isPlayAnimation)
        {
            if (isPlayAnimation)
            {
                backgroundAlpha.color = Color.clear;
                // Only the RGB of the parsed colour is kept; the tween below gives it an alpha of
                // 0.85.
                ColorUtility.TryParseHtmlString("#100B17", out Color hexToColor);

                LeanTween.color(backgroundAlpha.GetComponent<RectTransform>(), new Color(hexToColor.r, hexToColor.g, hexToColor.b, 0.85f), LeanTweenHelper.ConvertFrameToSeconds(5, 30));
                // Grows backgroundImage's fill from 0 to 1, easing out.
                LeanTween.value(gameObject, 0, 1, LeanTweenHelper.ConvertFrameToSeconds(7, 30)).setOnUpdate((float fill) =>
                {
                    backgroundImage.fillAmount = fill;
                }).setEase(LeanTweenType.easeOutExpo);

                // Collapses the name bar to zero width so it can stretch back to full width after
                // the delay.
                buildingNameBar.transform.localScale = new Vector2(0, 1);
                LeanTween.scaleX(buildingNameBar, 1, LeanTweenHelper.ConvertFrameToSeconds(4, 30)).setDelay(LeanTweenHelper.ConvertFrameToSeconds(4, 30)).setEase(LeanTweenType.easeOutExpo);
            }

            // Both alphas are reset on every show, even without animation, so the OnComplete of
            // this fade always unlocks input after the menu opens.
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

            // Nothing can be bought before the town hall is built, so a level-0 town hall opens
            // on the upgrade tab.
            _tabIndex = ConstantData.BuildingLevel[(int)BuildingTypeEnum.TownHall] > 0 ? 0 : 1;
            // Both branches pass true, so neither tab starts its own fade or unlocks input; the
            // fade above does that.
            if (ConstantData.BuildingLevel[(int)BuildingTypeEnum.TownHall] > 0)
            {
                TweenShopMenu(true);
            }
            else
            {
                TweenUpgradeMenu(true);
            }

            // Left Prop
            Transform leftPropTransform = leftProps.transform;
            Vector3 startPositionLeftProps = leftPropTransform.position;
            // The left prop's far point is one rect width to the right of its resting position.
            Vector2 endPositionLeftProps = new Vector2(startPositionLeftProps.x + leftProps.rect.width, startPositionLeftProps.y);
            leftPropTransform.position = startPositionLeftProps;

            Image leftPropsImage = leftProps.GetComponent<Image>();
            // Keeps the image's RGB but starts it fully transparent; the tween below ends at alpha
            // 1 whatever the original alpha was.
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

            // Lerp with 1 - time runs from the far point back to rest. With a start x of 100 and a
            // width of 50, time 0 places the left prop at 150 and time 1 at 100.
            LeanTween.value(gameObject, 0f, 1f, LeanTweenHelper.ConvertFrameToSeconds(7, 30)).setDelay(LeanTweenHelper.ConvertFrameToSeconds(5, 30)).setOnUpdate((float time) =>
            {
                // The props slide back from one rect width outward while fading in.
                leftProps.transform.position = Vector2.Lerp(startPositionLeftProps, endPositionLeftProps, 1f - time);
                leftPropsImage.color = new Color(leftPropsAlphaZero.r, leftPropsAlphaZero.g, leftPropsAlphaZero.b, time);

                rightProps.transform.position = Vector2.Lerp(startPositionRightProps, endPositionRightProps, 1f - time);
                rightPropsImage.color = new Color(rightPropsAlphaZero.r, rightPropsAlphaZero.g, rightPropsAlphaZero.b, time);
            }).setEase(LeanTweenType.easeOutExpo);

            // Without the start animation the building arrows keep whatever colour they already
            // had.
            if (isPlayAnimation)
            {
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

        private void TweenShopMenu(bool isOnShowFirstTime)
        {
            // The active tab is drawn fully opaque and the other one at 0.28 alpha;
            // TweenUpgradeMenu swaps the two.
            shopTabButton.GetComponent<Image>().color = new Color(1, 1, 1, 1);
            upgradeTabButton.GetComponent<Image>().color = new Color(1, 1, 1, 0.28f);
            shopPanel.SetActive(true);
            upgradePanel.SetActive(false);

            // On first show the entrance tween in TweenObject unlocks input instead.
            if (!isOnShowFirstTime)
            {
                // The panel needs a CanvasGroup for this fade, and the OnComplete below unlocks
                // the input that OnClickTabButton locked.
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

            // Redraws the selected upgrade's name and price, since gold may have changed while the
            // other tab was open.
            UpdateSelectedUpgradeDisplay();
        }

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

            // The resource bar stretches in every time this tab opens, including the first show.
            resourceBar.transform.localScale = new Vector2(0, 1);
            LeanTween.scaleX(resourceBar, 1, LeanTweenHelper.ConvertFrameToSeconds(4, 30)).setDelay(LeanTweenHelper.ConvertFrameToSeconds(3, 30)).setEase(LeanTweenType.easeOutExpo);

            // Refreshes the costs, effect texts and build button state for the current town hall
            // level.
            UpdateDisplay(false);
        }

        /// <summary>
        /// Redraws every row from the saved levels, including which nodes the town hall level still
        /// locks.
        /// </summary>
        private void UpdateProgressionDisplays()
        {
            // Each row redraws itself from the saved levels; the selected-upgrade panel follows.
            foreach (ISelectable button in _allButtons)
            {
                button.GameObject().GetComponent<ProgressionDisplayController>().UpdateAppearanceOnShow();
            }

            UpdateSelectedUpgradeDisplay();
        }

        /// <summary>
        /// Shows the name of the selected upgrade and its next level: the description and gold
        /// price of the next entry, or a maxed-out note with no price.
        /// </summary>
        private void UpdateSelectedUpgradeDisplay()
        {
            // The upgrade type comes from the selected row, because _index is a position in the
            // list and not an upgrade type.
            UpgradeTypeEnum upgradeType = _allButtons[_index].GameObject().GetComponent<ProgressionDisplayController>().GetUpgradeType();
            PermanentBonusDetailScriptableObject data = ItemDataManager.Instance.GetPermanentBonusDetail(upgradeType);
            // The saved level counts the entries already bought for this upgrade type.
            int currentLevel = ConstantData.PermanentBonusLevels[(int)upgradeType];
            // With three entries, level 3 is maxed, while level 2 still offers entry 2.
            bool isMaxLevel = currentLevel >= data.bonusStructList.Length;

            upgradeNameText.text = data.bonusName;
            upgradePriceRoot.SetActive(!isMaxLevel);

            if (isMaxLevel)
            {
                upgradeDescriptionText.text = "MAXED OUT";
                return;
            }

            // Entry N is the level bought from level N, so its price is the cost of the next step.
            BuildingBonusStruct nextBonus = data.bonusStructList[currentLevel];
            upgradeDescriptionText.text = "+ " + nextBonus.description;
            upgradePriceText.text = nextBonus.requiredGold.ToString();
            // With 40 gold and a price of 50, the price is drawn in resourceUnUpgradableColor.
            upgradePriceText.color = ConstantData.ResourceAmountGold < nextBonus.requiredGold ? resourceUnUpgradableColor : resourceUpgradableColor;
        }

        /// <summary>
        /// Redraws the upgrade tab from the town hall's saved level. That covers the next level's
        /// costs and whether the build button can be pressed, plus the level line and the effect
        /// texts.
        /// </summary>
        private void UpdateDisplay(bool isRequiredResetIndex)
        {
            var manager = BuildingDataManager.Instance;
            var townHallData = manager.GetBuildingData(BuildingTypeEnum.TownHall);
            int currentLevel = ConstantData.BuildingLevel[(int)BuildingTypeEnum.TownHall];
            bool isBuildingMaxLevel = manager.IsBuildingMaxLevel(BuildingTypeEnum.TownHall);

            // At max level there is no next cost, so the cost panel and the build button are
            // hidden.
            resourceRootObject.SetActive(!isBuildingMaxLevel);
            buildButton.gameObject.SetActive(!isBuildingMaxLevel);

            if (!isBuildingMaxLevel)
            {
                bool enoughResourceToBuild = manager.IsHaveEnoughResourceToBuild(BuildingTypeEnum.TownHall);
                // Both enabled and interactable are tied to affordability, so a click cannot slip
                // through while the button only looks greyed.
                buildButton.gameObject.GetComponent<Button>().enabled = enoughResourceToBuild;

                // The parsed colour tints the button and two of its child images when the
                // resources fall short; white is used otherwise.
                ColorUtility.TryParseHtmlString("#2C2C2C", out Color hexToColor);
                buildButton.GetComponent<Image>().color = enoughResourceToBuild ? Color.white : hexToColor;
                buildButton.GetComponentsInChildren<Image>()[1].color = enoughResourceToBuild ? Color.white : hexToColor;
                buildButton.GetComponentsInChildren<Image>()[2].color = enoughResourceToBuild ? Color.white : hexToColor;

                buildButton.GetComponent<Button>().interactable = enoughResourceToBuild;

                // Entry N of the requirement array is the cost of going from level N to N + 1.
                BuildingResourceRequirement requirement = townHallData.BuildingResourceRequirementForEachLevel[currentLevel];
                requiredWood.text = requirement.RequiredWood.ToString();
                // With 80 wood owned and 100 required, the wood amount is drawn in
                // resourceUnUpgradableColor.
                requiredWood.color = ConstantData.ResourceAmountWood < requirement.RequiredWood ? resourceUnUpgradableColor : resourceUpgradableColor;

                requiredIron.text = requirement.RequiredIron.ToString();
                requiredIron.color = ConstantData.ResourceAmountIron < requirement.RequiredIron ? resourceUnUpgradableColor : resourceUpgradableColor;

                requiredGold.text = requirement.RequiredGold.ToString();
                requiredGold.color = ConstantData.ResourceAmountGold < requirement.RequiredGold ? resourceUnUpgradableColor : resourceUpgradableColor;
            }

            buildingNameText.text = townHallData.buildingName;

            // Cleared first because the loop below appends with +=.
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
                    // At level 2 this gives description 0, a newline, then description 1.
                    currentEffectText.text += townHallData.UpgradeDescription[i];
                    if (i < currentLevel - 1)
                    {
                        currentEffectText.text += "\n";
                    }
                }
            }

            if (isBuildingMaxLevel)
            {
                // The total is the number of requirement entries, so a town hall at 5 of 5 levels
                // shows "Level 5/5" followed by the maxed-out note.
                levelText.text = " Level " + currentLevel.ToString() + "/" + townHallData.BuildingResourceRequirementForEachLevel.Length.ToString() + " – MAXED OUT";
                // Hides the whole next-effect section through its parent, since nothing is left to
                // unlock.
                nextLevelEffect.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                levelText.text = " Level " + currentLevel.ToString() + "/" + townHallData.BuildingResourceRequirementForEachLevel.Length.ToString();
                nextLevelEffect.transform.parent.gameObject.SetActive(true);
                nextLevelEffect.text = string.Empty;

                // Lists every description not yet reached, each followed by a newline. At level 1
                // of 3 descriptions it lists entries 1 and 2.
                for (int i = currentLevel; i < townHallData.UpgradeDescription.Length; i++)
                {
                    nextLevelEffect.text += $"{townHallData.UpgradeDescription[i]}\n";
                }
            }

            // The texts above change height, so the layout is rebuilt one frame later, once the
            // new text has been laid out.
            StartCoroutine(ForceRefreshCanvas(verticalLayoutGroup.transform as RectTransform));

            UpdateResourceDisplay();
        }

        /// <summary>
        /// Waits for the end of the frame before calling Unity's LayoutRebuilder, so the rebuild
        /// sees the updated text sizes.
        /// </summary>
        IEnumerator ForceRefreshCanvas(RectTransform rectTransform)
        {
            yield return new WaitForEndOfFrame();
            LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
        }

        private void UpdateResourceDisplay()
        {
            // Owned amounts are read straight from ConstantData, so any change there shows after
            // the next call here.
            ownedWood.text = ConstantData.ResourceAmountWood.ToString();
            ownedIron.text = ConstantData.ResourceAmountIron.ToString();
            ownedGold.text = ConstantData.ResourceAmountGold.ToString();
            ownedGoldInShop.text = ConstantData.ResourceAmountGold.ToString();
        }

        private void Update()
        {
            // Tweens and the confirmation dialog lock input; while the lock holds, the handler is
            // not polled at all.
            if (UIController.instance.IsMenuInputLocked(UIType.TownHall))
            {
                return;
            }

            _inputHandler.HandleInput();
        }

        /// <summary>
        /// Called by the up and down buttons and likely by the input handler; the upgrade tab has
        /// no rows to move through.
        /// </summary>
        public void OnVertical(int indexChange)
        {
            if (_tabIndex == 1)
            {
                // on upgrade tab
                return;
            }

            // Wraps both ways: with 10 rows, row 0 and -1 give row 9.
            int newIndex = (_index + indexChange + _allButtons.Count) % _allButtons.Count;
            SelectButtonWithIndex(newIndex);
        }

        /// <summary>
        /// Both vertical moves and buying lead here. It is also public, so other callers can select
        /// a row by index.
        /// </summary>
        public void SelectButtonWithIndex(int index)
        {
            // Re-selecting the current row is ignored, so hovering it does not replay the sound.
            if (UIController.instance.IsMenuInputLocked(UIType.TownHall) || _index == index)
            {
                return;
            }

            // The sound plays only after the lock check and the same-row check pass.
            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuHover);

            // The old row and node are cleared before _index changes, otherwise the previous
            // selection would stay highlighted.
            _allButtons[_index].SetUnSelected();
            _nodes[_index].SetSelected(false);
            _index = index;
            _allButtons[_index].SetSelected();
            _nodes[_index].SetSelected(true);

            // Redraws the name, description and price for the newly selected upgrade.
            UpdateSelectedUpgradeDisplay();
        }

        /// <summary>
        /// Switches to the neighbouring building menu; changeIndex only chooses the direction.
        /// </summary>
        public void OnClickLeftRightArrow(int changeIndex)
        {
            if (UIController.instance.IsMenuInputLocked(UIType.TownHall))
            {
                return;
            }

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuEnter);

            // The town hall menu is closed before the neighbour opens.
            UIController.instance.CloseMenu();
            // The town hall is the first building of the hub, so left wraps round to the last one,
            // the blacksmith, and right goes to the tavern.
            UIController.instance.ShowMenu(changeIndex < 0 ? UIType.Blacksmith : UIType.Tavern, false);
        }

        public void OnToggleTabButton()
        {
            // (0 + 1) % 2 gives 1 and (1 + 1) % 2 gives 0, so each call flips between the two
            // tabs.
            int toggleTabButton = (_tabIndex + 1) % 2;
            // Goes through OnClickTabButton, so its lock check and its town hall level check still
            // apply.
            OnClickTabButton(toggleTabButton, false);
        }

        /// <summary>
        /// Every call in this class passes false for isIgnoreLockInput, so a locked menu always
        /// ignores the request.
        /// </summary>
        private void OnClickTabButton(int tabIndex, bool isIgnoreLockInput)
        {
            if (UIController.instance.IsMenuInputLocked(UIType.TownHall) && !isIgnoreLockInput)
            {
                return;
            }

            // A level-0 town hall keeps the upgrade tab; choosing the open tab does nothing.
            if (_tabIndex == tabIndex || ConstantData.BuildingLevel[(int)BuildingTypeEnum.TownHall] <= 0)
            {
                return;
            }

            // The new tab is recorded before the tween, so input and confirmations already act on
            // that tab.
            _tabIndex = tabIndex;

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuEnter);

            // The fade's OnComplete in TweenShopMenu or TweenUpgradeMenu unlocks input again.
            UIController.instance.SetIsLockInput(true);
            // Only 0 and 1 are handled; any other value would change _tabIndex and leave input
            // locked with no tween to unlock it.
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
        /// The confirm input buys the selected row on the shop tab and levels up the town hall on
        /// the upgrade tab.
        /// </summary>
        public void OnConfirmSelectedButton()
        {
            if (_tabIndex == 0)
            {
                OnClickBuyUpgrade(_index);
            }
            else
            {
                OnBuildButtonClick();
            }
        }

        /// <summary>
        /// Returns to the building hub menu unless input is locked.
        /// </summary>
        public void OnBackToTownClick()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.TownHall))
            {
                return;
            }

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuExit);

            // The town hall menu is closed before the hub opens.
            UIController.instance.CloseMenu();
            UIController.instance.ShowMenu(UIType.BuildingHub, false);
        }

        /// <summary>
        /// Levels up the town hall. A locked menu, a maxed town hall or too few resources each play
        /// the disabled sound and stop.
        /// </summary>
        private void OnBuildButtonClick()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.TownHall))
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            if (BuildingDataManager.Instance.IsBuildingMaxLevel(BuildingTypeEnum.TownHall))
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            if (!BuildingDataManager.Instance.IsHaveEnoughResourceToBuild(BuildingTypeEnum.TownHall))
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuSelect);
            // Resources are taken while the level is still the old one, which is the level whose
            // requirement the panel showed.
            BuildingDataManager.Instance.ReduceResourceForBuild(BuildingTypeEnum.TownHall);
            BuildingDataManager.Instance.UpgradeBuilding(BuildingTypeEnum.TownHall);
            // The upgrade panel is redrawn for the new level before the rows are.
            UpdateDisplay(false);
            // A new town hall level unlocks the next node of every row.
            UpdateProgressionDisplays();

            // Refreshes the hub's town hall sprite and resource counts, then saves the new level
            // and the spent resources.
            UIController.instance.UpdateBuildingSprite(BuildingTypeEnum.TownHall);
            UIController.instance.UpdateBuildingResourceDisplay();
            SaveController.Instance.Save();
        }

        /// <summary>
        /// Buys the next level of the row's upgrade: refused at max level, while the town hall is
        /// below that level, or without the gold for it.
        /// </summary>
        private void OnClickBuyUpgrade(int index)
        {
            // Shop rows cannot be bought while the menu is locked.
            if (UIController.instance.IsMenuInputLocked(UIType.TownHall))
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            // Selects the clicked row first so _index points at it; if the row is already
            // selected, this does nothing.
            SelectButtonWithIndex(index);

            ProgressionDisplayController row = _allButtons[_index].GameObject().GetComponent<ProgressionDisplayController>();
            UpgradeTypeEnum upgradeType = row.GetUpgradeType();
            PermanentBonusDetailScriptableObject data = ItemDataManager.Instance.GetPermanentBonusDetail(upgradeType);
            // The saved level is the index of the next entry to buy, and the checks below all use
            // it.
            int currentLevel = ConstantData.PermanentBonusLevels[(int)upgradeType];

            // A fully bought upgrade has no entry at currentLevel, so it is refused here before
            // any array access.
            if (currentLevel >= data.bonusStructList.Length)
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            // Node i needs the town hall at level i + 1, as ProgressionDisplayController locks it.
            if (ConstantData.BuildingLevel[(int)BuildingTypeEnum.TownHall] < currentLevel + 1)
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            // The price is the requiredGold of the entry at the current level.
            if (ConstantData.ResourceAmountGold < data.bonusStructList[currentLevel].requiredGold)
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            // With 120 gold and a price of 50, 70 gold is left and the level rises by one.
            ConstantData.ResourceAmountGold -= data.bonusStructList[currentLevel].requiredGold;
            ConstantData.PermanentBonusLevels[(int)upgradeType] = currentLevel + 1;

            // Redraws only this row; the other rows do not depend on this upgrade's level.
            row.UpdateAppearanceState(true);
            UpdateSelectedUpgradeDisplay();
            UpdateResourceDisplay();
            UIController.instance.UpdateBuildingResourceDisplay();
            // Saves before the success sound, so the purchase is stored even if nothing else runs.
            SaveController.Instance.Save();

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuSelect);
        }

        /// <summary>
        /// Asks first, then gives back the gold paid for every bought level and sets all permanent
        /// upgrades back to level 0.
        /// </summary>
        public void OnClickRefundAllPermanentUpgrade()
        {
            // Refunding is refused on the upgrade tab, where the rows are hidden.
            if (UIController.instance.IsMenuInputLocked(UIType.TownHall) || _tabIndex == 1)
            {
                // Plays the disabled sound and opens no dialog.
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            // The first action runs on confirm and the second, which does nothing, runs on cancel.
            // The warning text and the two flags are passed through to UIController.
            UIController.instance.SetupConfirmEvent(
                () =>
                {
                    // Loops over every upgrade asset, not only the rows shown, and refunds each
                    // type's bought levels.
                    PermanentBonusDetailScriptableObject[] permanentBonusDetails = ItemDataManager.Instance.GetPermanentBonusDetail();
                    foreach (PermanentBonusDetailScriptableObject data in permanentBonusDetails)
                    {
                        // Level N paid for entries 0 to N - 1.
                        int currentLevel = ConstantData.PermanentBonusLevels[(int)data.bonusType];
                        // A level-2 upgrade with prices of 100 and 200 gives back 300 gold.
                        for (int i = 0; i < currentLevel; i++)
                        {
                            ConstantData.ResourceAmountGold += data.bonusStructList[i].requiredGold;
                        }

                        // Reset only after its gold is added, because the loop above reads the old
                        // level.
                        ConstantData.PermanentBonusLevels[(int)data.bonusType] = 0;
                    }

                    // Rows, owned amounts and hub resources are all redrawn, then the reset is
                    // saved.
                    UpdateProgressionDisplays();
                    UpdateResourceDisplay();
                    UIController.instance.UpdateBuildingResourceDisplay();
                    SaveController.Instance.Save();
                },
                () => { },
                Globals.ResetAllPermanentUpgradeWarning,
                true,
                true
            );

            // Opens the dialog and locks town hall input, so this menu ignores input while the
            // question is open.
            UIController.instance.ShowMenu(UIType.Confirmation);
            UIController.instance.SetIsLockInput(true);

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuSelect);
        }

        /// <summary>
        /// Called when the menu closes: it hides the root, schedules the ForceAxisUp call and
        /// saves.
        /// </summary>
        public void TeardownDisplay()
        {
            // Input stays locked while the menu is hidden; the next screen's tween unlocks it.
            UIController.instance.SetIsLockInput(true);

            rootObject.SetActive(false);

            // After 0.1 seconds, calls the input mapper's ForceAxisUp.
            LeanTween.delayedCall(0.1f, () => InputMapper.Instance.ForceAxisUp());

            // Saves once more on close, whatever was bought or built while the menu was open.
            SaveController.Instance.Save();
        }
    }
}
