/*
 * Drives the marketplace building menu, which has a shop tab selling up to four temporary bonuses
 * for gold and an upgrade tab that spends wood, iron and gold to raise the building's level.
 * ShowDisplay opens the menu and plays the entry tweens. It picks the shop tab when the level
 * stored at ConstantData.BuildingLevel[2] is above zero, and the upgrade tab otherwise. The shop
 * tab can roll new offers into ConstantData.CurrentRandomTemporaryBonus, write them into the four
 * generated item buttons, push bought items to the bottom and rebuild the list that vertical
 * navigation walks. Purchases and upgrades change shared ConstantData values, refresh the affected
 * text and save at once, and UIController's input lock is taken on tab switches and released when
 * the tweens complete.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AudioSystem;
using DataManagerSystem;
using InputSystem;
using ItemSystem;
using SaveSystem;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace MenuSystem.BuildingHub
{
    /// <summary>
    /// Each shop item receives this controller as its owner through Setup in SortButton, alongside
    /// its position in the list.
    /// </summary>
    public class MarketplaceController : MonoBehaviour, IMenuUI, IButtonOwner
    {
        [Header("Root Object")]
        [SerializeField] private GameObject rootObject;

        [Header("Panel")]
        [SerializeField] private GameObject shopPanel;
        /// <summary>
        /// Parent of the generated shop items; their sibling order is the order shown on screen and
        /// the order _allButtons is rebuilt in.
        /// </summary>
        [SerializeField] private Transform shopItemRootTransform;
        [SerializeField] private GameObject shopItemPrefabs;
        /// <summary>
        /// Its local position and rect height, divided by 100, give the top and bottom bounds that
        /// ScrollToSelectedButton compares against.
        /// </summary>
        [SerializeField] private GameObject listButtonViewport;
        /// <summary>
        /// Scrolling is done by moving this transform vertically, not through a ScrollRect.
        /// </summary>
        [SerializeField] private Transform listButtonParent;
        /// <summary>
        /// Its top and bottom padding are added to each scroll step, leaving that margin between
        /// the selected item and the viewport edge.
        /// </summary>
        [SerializeField] private VerticalLayoutGroup layoutGroup;
        [Space]
        [SerializeField] private GameObject upgradePanel;

        [Header("Buttons")]
        [SerializeField] private Button buildButton;
        [SerializeField] private Button shopTabButton;
        [SerializeField] private Button upgradeTabButton;
        [SerializeField] private Button upArrow;
        [SerializeField] private Button downArrow;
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
        [SerializeField] private Text ownedGoldInShop;
        /// <summary>
        /// Required-resource text uses the upgradable colour when the owned amount is at least the
        /// requirement, and the un-upgradable colour when it is lower.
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
        /// These images also carry Buttons that leave this menu for the neighbouring building
        /// menus.
        /// </summary>
        [SerializeField] private Image prevBuilding;
        [SerializeField] private Image nextBuilding;

        /// <summary>
        /// Fetched in Awake; Update forwards input to it only while the marketplace input is not
        /// locked.
        /// </summary>
        private MarketplaceInputHandler _inputHandler;

        /// <summary>
        /// Shop items in sibling order, rebuilt by SortButton; _index points into it, so it must be
        /// filled before OnVertical or a confirm on the shop tab runs.
        /// </summary>
        private List<ISelectable> _allButtons = new List<ISelectable>();
        private int _index = 0;
        /// <summary>
        /// 0 is the shop tab and 1 the upgrade tab; OnToggleTabButton flips between them with
        /// modulo 2.
        /// </summary>
        private int _tabIndex = 0;

        private void Awake()
        {
            // Needs a MarketplaceInputHandler on the same GameObject; Start calls Setup on it
            // right away.
            _inputHandler = GetComponent<MarketplaceInputHandler>();
        }

        private void Start()
        {
            _inputHandler.Setup(this);

            // Kept hidden until ShowDisplay activates it.
            rootObject.SetActive(false);

            buildButton.onClick.AddListener(OnBuildButtonClick);
            // The tab buttons pass false, so a click is ignored while input is locked.
            shopTabButton.onClick.AddListener(() => OnClickTabButton(0, false));
            upgradeTabButton.onClick.AddListener(() => OnClickTabButton(1, false));

            prevBuilding.GetComponent<Button>().onClick.AddListener(() => OnClickLeftRightArrow(-1));
            nextBuilding.GetComponent<Button>().onClick.AddListener(() => OnClickLeftRightArrow(1));

            upArrow.GetComponent<Button>().onClick.AddListener(() => OnVertical(-1));
            downArrow.GetComponent<Button>().onClick.AddListener(() => OnVertical(1));

            // Both side arrows toggle the tab, because with two tabs going left or right lands on
            // the same one.
            leftArrow.GetComponent<Button>().onClick.AddListener(OnToggleTabButton);
            rightArrow.GetComponent<Button>().onClick.AddListener(OnToggleTabButton);

            // Runs once, so the shop always works with the same four instances and only rewrites
            // their data.
            GenerateButton();
        }

        private void GenerateButton()
        {
            // Four matches the number of offers RandomItem asks for and the cap in
            // UpdateButtonDisplay.
            for (int i = 0; i < 4; i++)
            {
                var sample = Instantiate(shopItemPrefabs, shopItemRootTransform);
                sample.GetComponent<Market.MarketItemController>();
            }
        }

        public void ShowDisplay(bool isPlayStartAnimation)
        {
            rootObject.SetActive(true);
            ConstantData.currentBuildingIndex = 3;

            // Resources are shown before TweenObject, which may open the shop tab and sort its
            // buttons, and UpdateDisplay then fills the upgrade texts.
            UpdateResourceDisplay();
            TweenObject(isPlayStartAnimation);
            UpdateDisplay(false);
        }

        private void TweenObject(bool isPlayAnimation)
        {
            if (isPlayAnimation)
            {
                // The backdrop starts fully clear and fades to the parsed colour at 0.85 alpha,
                // while the background image fills from 0 to 1.
                backgroundAlpha.color = Color.clear;
                ColorUtility.TryParseHtmlString("#100B17", out Color hexToColor);

                LeanTween.color(backgroundAlpha.GetComponent<RectTransform>(), new Color(hexToColor.r, hexToColor.g, hexToColor.b, 0.85f), LeanTweenHelper.ConvertFrameToSeconds(5, 30));
                LeanTween.value(gameObject, 0, 1, LeanTweenHelper.ConvertFrameToSeconds(7, 30)).setOnUpdate((float fill) =>
                {
                    backgroundImage.fillAmount = fill;
                }).setEase(LeanTweenType.easeOutExpo);

                // The name bar starts at zero width and grows back to full width after a short
                // delay.
                buildingNameBar.transform.localScale = new Vector2(0, 1);
                LeanTween.scaleX(buildingNameBar, 1, LeanTweenHelper.ConvertFrameToSeconds(4, 30)).setDelay(LeanTweenHelper.ConvertFrameToSeconds(4, 30)).setEase(LeanTweenType.easeOutExpo);
            }

            // The border and resource fade runs whether or not the start animation plays, and its
            // completion is what unlocks menu input after opening.
            borderCanvasGroup.alpha = 0f;
            resourceCanvasGroup.alpha = 0f;
            LeanTween.value(gameObject, 0, 1, LeanTweenHelper.ConvertFrameToSeconds(11, 30)).setDelay(LeanTweenHelper.ConvertFrameToSeconds(5, 30)).setOnUpdate((float alpha) =>
            {
                borderCanvasGroup.alpha = alpha;
                resourceCanvasGroup.alpha = alpha;
            }).setEase(LeanTweenType.easeOutExpo).setOnComplete(() =>
            {
                UIController.instance.SetIsLockInput(false);
            });

            // With the marketplace not built yet (level 0) only the upgrade tab is available;
            // OnClickTabButton also refuses to switch while the level is 0.
            _tabIndex = ConstantData.BuildingLevel[2] > 0 ? 0 : 1;
            if (ConstantData.BuildingLevel[2] > 0)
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
            // The props rest at their current position, and the end position is offset by one prop
            // width.
            Vector2 endPositionLeftProps = new Vector2(startPositionLeftProps.x + leftProps.rect.width, startPositionLeftProps.y);
            leftPropTransform.position = startPositionLeftProps;

            Image leftPropsImage = leftProps.GetComponent<Image>();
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

            // Lerping with 1 - time starts each prop at its offset end position and eases it back
            // to its resting position while its alpha rises from 0 to 1.
            LeanTween.value(gameObject, 0f, 1f, LeanTweenHelper.ConvertFrameToSeconds(7, 30)).setDelay(LeanTweenHelper.ConvertFrameToSeconds(5, 30)).setOnUpdate((float time) =>
            {
                leftProps.transform.position = Vector2.Lerp(startPositionLeftProps, endPositionLeftProps, 1f - time);
                leftPropsImage.color = new Color(leftPropsAlphaZero.r, leftPropsAlphaZero.g, leftPropsAlphaZero.b, time);

                rightProps.transform.position = Vector2.Lerp(startPositionRightProps, endPositionRightProps, 1f - time);
                rightPropsImage.color = new Color(rightPropsAlphaZero.r, rightPropsAlphaZero.g, rightPropsAlphaZero.b, time);
            }).setEase(LeanTweenType.easeOutExpo);

            // The building arrows are faded in only on an animated open; otherwise they keep their
            // current colour.
            if (isPlayAnimation)
            {
                Color leftArrowAlphaZero = prevBuilding.color;
                leftArrowAlphaZero = new Color(leftArrowAlphaZero.r, leftArrowAlphaZero.g, leftArrowAlphaZero.b, 0f);
                prevBuilding.color = leftArrowAlphaZero;

                Color rightArrowAlphaZero = nextBuilding.color;
                rightArrowAlphaZero = new Color(rightArrowAlphaZero.r, rightArrowAlphaZero.g, rightArrowAlphaZero.b, 0f);
                nextBuilding.color = leftArrowAlphaZero;

                LeanTween.value(gameObject, 0f, 1f, LeanTweenHelper.ConvertFrameToSeconds(3, 30)).setDelay(LeanTweenHelper.ConvertFrameToSeconds(5, 30)).setOnUpdate((float alpha) =>
                {
                    prevBuilding.color = new Color(leftArrowAlphaZero.r, leftArrowAlphaZero.g, leftArrowAlphaZero.b, alpha);
                    nextBuilding.color = new Color(rightArrowAlphaZero.r, rightArrowAlphaZero.g, rightArrowAlphaZero.b, alpha);
                }).setEase(LeanTweenType.easeOutExpo);
            }
        }

        /// <summary>
        /// Highlights the shop tab, dims the other to 0.28 alpha and shows the shop panel, rolling
        /// and sorting items as needed.
        /// </summary>
        private void TweenShopMenu(bool isOnShowFirstTime)
        {
            shopTabButton.GetComponent<Image>().color = new Color(1, 1, 1, 1);
            upgradeTabButton.GetComponent<Image>().color = new Color(1, 1, 1, 0.28f);
            shopPanel.SetActive(true);
            upgradePanel.SetActive(false);

            // The panel fade and its input unlock run only on a tab switch; on first show
            // TweenObject's fade does the unlocking.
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

            // The flag is cleared before rolling, so the same offers stay until other code sets it
            // again.
            if (ConstantData.isRequireRefreshShop)
            {
                ConstantData.isRequireRefreshShop = false;
                RandomItem();
            }

            // The order matters: SortButton reads each button's bonus type written by
            // UpdateButtonDisplay, and UpdateButtonStatus needs the _allButtons and _index that
            // SortButton rebuilds.
            UpdateButtonDisplay();
            SortButton();
            UpdateButtonStatus();
        }

        /// <summary>
        /// Highlights the upgrade tab, shows its panel, regrows the resource bar and refreshes the
        /// upgrade texts.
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

            // The resource bar is reset to zero width and grown back each time this tab opens.
            resourceBar.transform.localScale = new Vector2(0, 1);
            LeanTween.scaleX(resourceBar, 1, LeanTweenHelper.ConvertFrameToSeconds(4, 30)).setDelay(LeanTweenHelper.ConvertFrameToSeconds(3, 30)).setEase(LeanTweenType.easeOutExpo);

            UpdateDisplay(false);
        }

        /// <summary>
        /// Collects, for each bonus type, the level indices whose building requirement the
        /// marketplace level meets, then picks types and one level for each, storing the level as
        /// index + 1.
        /// </summary>
        private void RandomItem()
        {
            var manager = ItemDataManager.Instance;
            var tempBonusTypeBuildingLevel = new Dictionary<TemporaryBonusType, List<int>>();

            // The outer index is cast to TemporaryBonusType, so the details array is read in enum
            // order.
            for (int i = 0; i < manager.GetTemporaryBonusDetails().Length; i++)
            {
                for (int j = 0; j < manager.GetTemporaryBonusDetails()[i].bonusStruct.Length; j++)
                {
                    // For example, with the marketplace at level 2 and requirements {1, 2, 3},
                    // indices 0 and 1 qualify for that type; a type with no qualifying index never
                    // enters the dictionary.
                    if (manager.GetTemporaryBonusDetails()[i].buildingLevelRequired[j] <= ConstantData.BuildingLevel[2])
                    {
                        if (!tempBonusTypeBuildingLevel.ContainsKey((TemporaryBonusType)i))
                        {
                            tempBonusTypeBuildingLevel.Add((TemporaryBonusType)i, new List<int> { j });
                        }
                        else
                        {
                            tempBonusTypeBuildingLevel[(TemporaryBonusType)i].Add(j);
                        }
                    }
                }
            }

            // Positions are drawn from 0 up to the number of eligible types and map back to types
            // through ElementAt.
            List<int> randomIndex = RandomHelper.GetRandomIntList(0, tempBonusTypeBuildingLevel.Count, 4);
            for (int i = 0; i < randomIndex.Count; i++)
            {
                // random bonus type
                TemporaryBonusType randomBonusType = tempBonusTypeBuildingLevel.ElementAt(randomIndex[i]).Key;

                // random between avaiable building level
                if (tempBonusTypeBuildingLevel[randomBonusType].Count <= 1)
                {
                    // if length is 1
                    int selectedBuildingLevel = (tempBonusTypeBuildingLevel[randomBonusType][0]);
                    // The stored value is the level index + 1, so 0 in CurrentRandomTemporaryBonus
                    // means the type is not offered; index 0 is stored as 1.
                    ConstantData.CurrentRandomTemporaryBonus[(int)randomBonusType] = (selectedBuildingLevel + 1);
                }
                else
                {
                    // Here the stored value is a random position within the eligible list, plus
                    // one.
                    int selectedBuildingLevel = Random.Range(0, tempBonusTypeBuildingLevel[randomBonusType].Count);
                    ConstantData.CurrentRandomTemporaryBonus[(int)randomBonusType] = (selectedBuildingLevel + 1);
                }
            }
        }

        /// <summary>
        /// Walks bonus types in enum order and writes each offered one into the next shop button;
        /// buttons past the last offered type keep whatever data they had before.
        /// </summary>
        private void UpdateButtonDisplay()
        {
            var manager = ItemDataManager.Instance;
            Market.MarketItemController[] buttons = shopItemRootTransform.GetComponentsInChildren<Market.MarketItemController>();

            int index = 0;
            for (int i = 0; i < ConstantData.CurrentRandomTemporaryBonus.Length; i++)
            {
                if (ConstantData.CurrentRandomTemporaryBonus[i] > 0)
                {
                    // Converts the one-based stored value back to an index into the detail arrays,
                    // e.g. 2 becomes index 1.
                    int currentRandomLevelIndex = ConstantData.CurrentRandomTemporaryBonus[i] - 1;
                    var tempBonusDetail = manager.GetTemporaryBonusDetail((TemporaryBonusType)i);
                    buttons[index].SetupButtonData(tempBonusDetail.bonusType, tempBonusDetail.bonusIconSprite[currentRandomLevelIndex],
                        tempBonusDetail.bonusName[currentRandomLevelIndex], tempBonusDetail.bonusStruct[currentRandomLevelIndex].description,
                        tempBonusDetail.bonusGoldCost[currentRandomLevelIndex].ToString(), currentRandomLevelIndex);

                    index++;

                    // Stops at four because GenerateButton creates only four buttons.
                    if (index >= 4)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Reorders shop items so unbought ones come first and bought ones last, then rebuilds
        /// _allButtons, their click handlers and the selection.
        /// </summary>
        private void SortButton()
        {
            // Unselects the old highlight before clearing, since _index may not match the item's
            // new position.
            if (_allButtons.Count > 0)
            {
                _allButtons[_index].SetUnSelected();
                _allButtons.Clear();
            }

            Market.MarketItemController[] allButtons = shopItemRootTransform.GetComponentsInChildren<Market.MarketItemController>();
            int countSoldOutItem = 0;
            // Example with four items where only the second is bought: item 0 goes to sibling 0,
            // item 1 moves to the end and the count becomes 1, item 2 goes to 1, item 3 to 2.
            for (int i = 0; i < allButtons.Length; i++)
            {
                TemporaryBonusType bonusType = allButtons[i].GetBonusType();
                allButtons[i].name = bonusType.ToString();

                if (ConstantData.TemporaryBonusLevel[(int)bonusType] > 0)
                {
                    allButtons[i].GameObject().transform.SetAsLastSibling();
                    countSoldOutItem++;
                }
                else
                {
                    int siblingIndex = i - countSoldOutItem;
                    allButtons[i].GameObject().transform.SetSiblingIndex(siblingIndex);
                }
            }

            // Queried again because the first array is in the old order, and _allButtons must
            // follow the new sibling order.
            allButtons = shopItemRootTransform.GetComponentsInChildren<Market.MarketItemController>();
            for (int i = 0; i < allButtons.Length; i++)
            {
                _allButtons.Add(allButtons[i]);
                _allButtons[i].Setup(i, this);

                // Copies i so that each listener keeps its own index; a lambda capturing the
                // for-loop variable would see its final value.
                int targetIndex = i;
                // Old listeners are removed first so repeated sorts do not stack several purchase
                // handlers on one button.
                _allButtons[i].GameObject().GetComponent<Button>().onClick.RemoveAllListeners();
                _allButtons[i].GameObject().GetComponent<Button>().onClick.AddListener(() =>
                {
                    OnClickBuyStat(targetIndex);
                });
            }

            // Selection always restarts at the top item after sorting.
            _index = 0;
            _allButtons[_index].SetSelected();

            // Deferred by a short delay so positions are read after the reordered items have been
            // laid out.
            LeanTween.delayedCall(0.01f, ScrollToSelectedButton);
        }

        /// <summary>
        /// Refreshes the upgrade tab: resource costs for the next level, the building name, level
        /// text and current and next effects.
        /// </summary>
        private void UpdateDisplay(bool isRequiredResetIndex)
        {
            var manager = BuildingDataManager.Instance;
            var marketplaceData = manager.GetBuildingData(BuildingTypeEnum.Marketplace);
            int currentLevel = ConstantData.BuildingLevel[2];
            bool isBuildingMaxLevel = manager.IsBuildingMaxLevel(BuildingTypeEnum.Marketplace);

            // At max level the cost panel and build button are hidden and the cost block below is
            // skipped.
            resourceRootObject.SetActive(!isBuildingMaxLevel);
            buildButton.gameObject.SetActive(!isBuildingMaxLevel);

            if (!isBuildingMaxLevel)
            {
                bool enoughResourceToBuild = manager.IsHaveEnoughResourceToBuild(BuildingTypeEnum.Marketplace);
                // The button is turned off through both enabled and interactable, and its images
                // are greyed with the parsed colour.
                buildButton.gameObject.GetComponent<Button>().enabled = enoughResourceToBuild;

                ColorUtility.TryParseHtmlString("#2C2C2C", out Color hexToColor);
                buildButton.GetComponent<Image>().color = enoughResourceToBuild ? Color.white : hexToColor;
                // GetComponentsInChildren lists the button's own Image first, so indices 1 and 2
                // are the next two Images under it, and at least three must exist.
                buildButton.GetComponentsInChildren<Image>()[1].color = enoughResourceToBuild ? Color.white : hexToColor;
                buildButton.GetComponentsInChildren<Image>()[2].color = enoughResourceToBuild ? Color.white : hexToColor;

                buildButton.GetComponent<Button>().interactable = enoughResourceToBuild;

                // Requirements are indexed by the current level, so at level 2 entry [2] holds the
                // cost of reaching level 3.
                requiredWood.text = marketplaceData.BuildingResourceRequirementForEachLevel[currentLevel].RequiredWood.ToString();
                requiredWood.color = ConstantData.ResourceAmountWood < marketplaceData.BuildingResourceRequirementForEachLevel[currentLevel].RequiredWood ? resourceUnUpgradableColor : resourceUpgradableColor;

                requiredIron.text = marketplaceData.BuildingResourceRequirementForEachLevel[currentLevel].RequiredIron.ToString();
                requiredIron.color = ConstantData.ResourceAmountIron < marketplaceData.BuildingResourceRequirementForEachLevel[currentLevel].RequiredIron ? resourceUnUpgradableColor : resourceUpgradableColor;

                requiredGold.text = marketplaceData.BuildingResourceRequirementForEachLevel[currentLevel].RequiredGold.ToString();
                requiredGold.color = ConstantData.ResourceAmountGold < marketplaceData.BuildingResourceRequirementForEachLevel[currentLevel].RequiredGold ? resourceUnUpgradableColor : resourceUpgradableColor;
            }

            buildingNameText.text = marketplaceData.buildingName;

            currentEffectText.text = string.Empty;
            // At level 0 a fixed message replaces the effect list.
            if (currentLevel == 0)
            {
                currentEffectText.text = "Level 0 : This building has no effect yet.";
            }
            else
            {
                // Joins descriptions 0 to level - 1 with newlines and no trailing one; at level 2
                // it shows descriptions 0 and 1.
                for (int i = 0; i < currentLevel; i++)
                {
                    currentEffectText.text += marketplaceData.UpgradeDescription[i];
                    if (i < currentLevel - 1)
                    {
                        currentEffectText.text += "\n";
                    }
                }
            }

            if (isBuildingMaxLevel)
            {
                // The level count is the length of the requirement array, e.g. level 5 of 5 reads
                // " Level 5/5 – MAXED OUT".
                levelText.text = " Level " + ConstantData.BuildingLevel[2].ToString() + "/" + marketplaceData.BuildingResourceRequirementForEachLevel.Length.ToString() + " – MAXED OUT";
                nextLevelEffect.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                levelText.text = " Level " + ConstantData.BuildingLevel[2].ToString() + "/" + marketplaceData.BuildingResourceRequirementForEachLevel.Length.ToString();
                nextLevelEffect.transform.parent.gameObject.SetActive(true);
                nextLevelEffect.text = string.Empty;

                // Lists every not-yet-reached upgrade from the current level on, each ending with
                // a newline; at level 2 of 5 that is descriptions 2, 3 and 4.
                for (int i = currentLevel; i < BuildingDataManager.Instance.GetBuildingData(BuildingTypeEnum.Marketplace).UpgradeDescription.Length; i++)
                {
                    nextLevelEffect.text += $"{marketplaceData.UpgradeDescription[i]}\n";
                }
            }

            StartCoroutine(ForceRefreshCanvas(verticalLayoutGroup.transform as RectTransform));

            UpdateResourceDisplay();
        }

        /// <summary>
        /// Waits until the end of the frame so the new text is in place, then forces the layout
        /// under rectTransform to rebuild.
        /// </summary>
        IEnumerator ForceRefreshCanvas(RectTransform rectTransform)
        {
            yield return new WaitForEndOfFrame();
            LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
        }

        /// <summary>
        /// Disables items whose bonus is already bought and colours each price by whether current
        /// gold covers it.
        /// </summary>
        private void UpdateButtonStatus()
        {
            var manager = ItemDataManager.Instance;
            foreach (var button in _allButtons)
            {
                TemporaryBonusType bonusType = button.GameObject().GetComponent<Market.MarketItemController>().GetBonusType();
                var tempBonusDetail = manager.GetTemporaryBonusDetail(bonusType);
                bool isBought = ConstantData.TemporaryBonusLevel[(int)bonusType] > 0;

                var marketItem = button.GameObject().GetComponent<Market.MarketItemController>();
                marketItem.SetEnable(isBought ? false : true, _index);

                // The price is read at the level index stored in the item, so it matches the offer
                // that UpdateButtonDisplay wrote.
                bool isAffordable = tempBonusDetail.bonusGoldCost[marketItem.GetBonusLevelIndex()] <= ConstantData.ResourceAmountGold;

                marketItem.SetPriceColor(isAffordable);
            }
        }

        /// <summary>
        /// Gold is written to two labels, one for the upgrade panel and one inside the shop.
        /// </summary>
        private void UpdateResourceDisplay()
        {
            ownedWood.text = ConstantData.ResourceAmountWood.ToString();
            ownedIron.text = ConstantData.ResourceAmountIron.ToString();
            ownedGold.text = ConstantData.ResourceAmountGold.ToString();
            ownedGoldInShop.text = ConstantData.ResourceAmountGold.ToString();
        }

        private void Update()
        {
            // While the lock is set, no keyboard or pad input reaches the handler.
            if (UIController.instance.IsMenuInputLocked(UIType.Marketplace))
            {
                return;
            }

            _inputHandler.HandleInput();
        }

        /// <summary>
        /// Moves the shop selection up (-1) or down (+1) with wrap-around and scrolls it into view;
        /// it does nothing on the upgrade tab.
        /// </summary>
        public void OnVertical(int indexChange)
        {
            if (_tabIndex == 1)
            {
                // on upgrade tab
                return;
            }

            // Adding Count before the modulo keeps the result non-negative: with 4 buttons, index
            // 0 and -1 gives (0 - 1 + 4) % 4 = 3.
            int newIndex = (_index + indexChange + _allButtons.Count) % _allButtons.Count;
            SelectButtonWithIndex(newIndex);
            ScrollToSelectedButton();
        }

        /// <summary>
        /// Works in local units divided by 100 and scrolls by whichever edge of the selected item
        /// lies past the viewport bound.
        /// </summary>
        private void ScrollToSelectedButton()
        {
            var currentSelectedButton = _allButtons[_index];

            float borderTop = GetBorderTopYLocal(listButtonViewport);
            float borderBottom = GetBorderBottomYLocal(listButtonViewport);

            float relativeTopY = GetBorderTopYRelative(currentSelectedButton.GameObject()) + borderTop;
            float relativeBottomY = GetBorderBottomYRelative(currentSelectedButton.GameObject()) - borderBottom;

            // Check if any part of the button is outside the viewport
            float deltaTop = relativeTopY - borderTop;
            // A positive top delta means the item's top is above the viewport top; e.g. item top
            // 50 and list offset 0 give 0.5, so the list moves by 50 plus top padding.
            if (deltaTop > 0)
            {
                ScrollToTargetPosition((deltaTop * 100f) + layoutGroup.padding.top);
            }

            float deltaBottom = relativeBottomY - borderBottom;
            // A negative bottom delta scrolls the other way, with the bottom padding added to the
            // step.
            if (deltaBottom < 0)
            {
                ScrollToTargetPosition((deltaBottom * 100f) - layoutGroup.padding.bottom);
            }
        }

        /// <summary>
        /// Subtracts the amount from the list's local y: a positive amount moves it down, a
        /// negative one up.
        /// </summary>
        private void ScrollToTargetPosition(float amount)
        {
            listButtonParent.transform.localPosition = new Vector2(listButtonParent.transform.localPosition.x, listButtonParent.transform.localPosition.y - amount);
        }

        /// <summary>
        /// Top edge as local y / 100; this reading assumes the object's pivot is at its top.
        /// </summary>
        private float GetBorderTopYLocal(GameObject buttonObject)
        {
            Vector2 localPosition = buttonObject.transform.localPosition;
            return (localPosition / 100f).y;
        }

        /// <summary>
        /// Bottom edge is the top minus the rect height, both divided by 100; a 120-high item at y
        /// 0 gives -1.2.
        /// </summary>
        private float GetBorderBottomYLocal(GameObject buttonObject)
        {
            Vector2 localPosition = buttonObject.transform.localPosition;
            Rect buttonRect = buttonObject.GetComponent<RectTransform>().rect;
            Vector2 buttonSize = buttonRect.size / 100f;
            return (localPosition / 100f).y - buttonSize.y;
        }

        /// <summary>
        /// Adds the list's own offset, so the edge is measured in the viewport's space rather than
        /// the list's.
        /// </summary>
        private float GetBorderTopYRelative(GameObject buttonObject)
        {
            var localY = listButtonParent.transform.localPosition.y / 100f;
            return GetBorderTopYLocal(buttonObject) + localY;
        }

        private float GetBorderBottomYRelative(GameObject buttonObject)
        {
            var localY = listButtonParent.transform.localPosition.y / 100f;
            return GetBorderBottomYLocal(buttonObject) + localY;
        }

        public void SelectButtonWithIndex(int index)
        {
            // Reselecting the current item is skipped, so no hover sound plays again.
            if (UIController.instance.IsMenuInputLocked(UIType.Marketplace) || _index == index)
            {
                return;
            }

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuHover);

            _allButtons[_index].SetUnSelected();
            _index = index;
            _allButtons[_index].SetSelected();
        }

        public void OnClickLeftRightArrow(int changeIndex)
        {
            if (UIController.instance.IsMenuInputLocked(UIType.Marketplace))
            {
                return;
            }

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuEnter);

            // This menu is closed before the neighbouring one is shown.
            UIController.instance.CloseMenu();
            // A negative change goes to the Windmill menu and a positive one to the Temple menu.
            UIController.instance.ShowMenu(changeIndex < 0 ? UIType.Windmill : UIType.Temple, false);
        }

        public void OnToggleTabButton()
        {
            // Flips between the two tabs: 0 becomes 1 and 1 becomes 0.
            int toggleTabButton = (_tabIndex + 1) % 2;
            OnClickTabButton(toggleTabButton, false);
        }

        private void OnClickTabButton(int tabIndex, bool isIgnoreLockInput)
        {
            // isIgnoreLockInput lets a caller switch tabs while the lock is set; the click and
            // toggle paths all pass false.
            if (UIController.instance.IsMenuInputLocked(UIType.Marketplace) && !isIgnoreLockInput)
            {
                return;
            }

            // Switching is refused when the tab is already open or while the marketplace level is
            // 0.
            if (_tabIndex == tabIndex || ConstantData.BuildingLevel[2] <= 0)
            {
                return;
            }

            _tabIndex = tabIndex;

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuEnter);

            // Input stays locked until the panel fade completes in TweenShopMenu or
            // TweenUpgradeMenu.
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

        public void OnConfirmSelectedButton()
        {
            if (_tabIndex == 0)
            {
                // On the shop tab this fires the listener SortButton attached, which calls
                // OnClickBuyStat with the item's index.
                _allButtons[_index].GameObject().GetComponent<Button>().onClick.Invoke();
            }
            else
            {
                OnBuildButtonClick();
            }
        }

        public void OnBackToTownClick()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.Marketplace))
            {
                return;
            }

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuExit);

            UIController.instance.CloseMenu();
            UIController.instance.ShowMenu(UIType.BuildingHub, false);
        }

        /// <summary>
        /// Checks lock, max level and resources in turn, each failing case playing the disabled
        /// sound; on success it spends resources, raises the level, refreshes and saves.
        /// </summary>
        private void OnBuildButtonClick()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.Marketplace))
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            if (BuildingDataManager.Instance.IsBuildingMaxLevel(BuildingTypeEnum.Marketplace))
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            if (!BuildingDataManager.Instance.IsHaveEnoughResourceToBuild(BuildingTypeEnum.Marketplace))
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuSelect);
            BuildingDataManager.Instance.ReduceResourceForBuild(BuildingTypeEnum.Marketplace);
            // Resources are taken before the upgrade, and UpdateDisplay then reads the new level
            // to show the next cost and effects.
            BuildingDataManager.Instance.UpgradeBuilding(BuildingTypeEnum.Marketplace);
            UpdateDisplay(false);

            UIController.instance.UpdateBuildingSprite(BuildingTypeEnum.Marketplace);
            UIController.instance.UpdateBuildingResourceDisplay();
            SaveController.Instance.Save();
        }

        /// <summary>
        /// Buys the temporary bonus shown at the given list position if it is not already bought
        /// and gold covers its price, then saves.
        /// </summary>
        private void OnClickBuyStat(int index)
        {
            if (UIController.instance.IsMenuInputLocked(UIType.Marketplace))
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            // Moves the highlight to the clicked item first, so the purchase below reads the item
            // at _index.
            SelectButtonWithIndex(index);

            var manager = ItemDataManager.Instance;
            var marketItemScript = _allButtons[_index].GameObject().GetComponent<Market.MarketItemController>();

            TemporaryBonusType bonusType = marketItemScript.GetBonusType();
            int bonusLevelIndex = marketItemScript.GetBonusLevelIndex();
            var tempBonusDetail = manager.GetTemporaryBonusDetail(bonusType);

            // A bonus type can be bought once per roll; any stored level above 0 marks it as
            // bought.
            if (ConstantData.TemporaryBonusLevel[(int)tempBonusDetail.bonusType] > 0)
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            if (ConstantData.ResourceAmountGold < manager.GetTemporaryBonusDetail(tempBonusDetail.bonusType).bonusGoldCost[bonusLevelIndex])
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            // Gold drops by the price at the item's level index, e.g. 120 gold and a cost of 100
            // leave 20.
            ConstantData.ResourceAmountGold -= manager.GetTemporaryBonusDetail(tempBonusDetail.bonusType).bonusGoldCost[bonusLevelIndex];
            // Stored one-based like the offers, so level index 0 is saved as 1 and 0 keeps meaning
            // not bought.
            ConstantData.TemporaryBonusLevel[(int)tempBonusDetail.bonusType] = bonusLevelIndex + 1;

            UpdateResourceDisplay();
            // Refreshing status disables the bought item and recolours every remaining price
            // against the new gold amount.
            UpdateButtonStatus();
            SaveController.Instance.Save();

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuSelect);
        }

        /// <summary>
        /// Closes the menu with input left locked, calls ForceAxisUp on the input mapper 0.1
        /// seconds later and saves.
        /// </summary>
        public void TeardownDisplay()
        {
            UIController.instance.SetIsLockInput(true);

            rootObject.SetActive(false);

            LeanTween.delayedCall(0.1f, () => InputMapper.Instance.ForceAxisUp());

            SaveController.Instance.Save();
        }
    }
}
