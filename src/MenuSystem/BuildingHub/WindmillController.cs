/*
 * Runs the windmill menu. It shows the windmill's level, its effects and its upgrade cost, and it
 * offers a trade between two banked resources. Start wires the buttons and hides the menu.
 * ShowDisplay resets the trade amount, plays the entrance tweens, picks the tab from the windmill
 * level and fills both panels. Update hands input to the sibling WindmillInputHandler each frame
 * unless UIController reports the menu locked. Tab switches lock input until their fade ends.
 * Resource counts and building levels live in static ConstantData, which this class reads and
 * writes directly, saving after every trade or upgrade.
 */
using System.Collections;
using AudioSystem;
using InputSystem;
using SaveSystem;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace MenuSystem.BuildingHub
{
    /// <summary>
    /// Menu for the windmill. The shop tab (0) trades one banked resource for another: up and down
    /// set how much of toResource to receive (a held direction steps faster), and each unit costs
    /// the current level's rate of fromResource. The upgrade tab (1) spends resources to level up
    /// the windmill.
    /// </summary>
    public class WindmillController : MonoBehaviour, IMenuUI
    {
        /// <summary>
        /// Shown by ShowDisplay and hidden by Start and TeardownDisplay, so the menu is invisible
        /// until UIController opens it.
        /// </summary>
        [Header("Root Object")]
        [SerializeField] private GameObject rootObject;

        /// <summary>
        /// Exactly one of the two panels is active at a time. Switching tabs fades the newly shown
        /// panel through its CanvasGroup, which each panel therefore needs.
        /// </summary>
        [Header("Panel")]
        [SerializeField] private GameObject shopPanel;
        [Space]
        [SerializeField] private GameObject upgradePanel;

        /// <summary>
        /// fromResource is paid and toResource is received. Any value other than Wood or Iron is
        /// read and written as gold by GetResourceAmount and AddResourceAmount.
        /// </summary>
        [Header("Exchange")]
        [SerializeField] private ResourceTypeEnum fromResource;
        [SerializeField] private ResourceTypeEnum toResource;
        /// <summary>
        /// Amount of fromResource per one toResource, entry N - 1 for windmill level N.
        /// </summary>
        [SerializeField] private int[] exchangeRateEachLevel;
        [SerializeField] private Text exchangeRateText;
        [SerializeField] private Text exchangeCostText;
        [SerializeField] private Text exchangeAmountText;

        /// <summary>
        /// Up and down change the trade amount, while left and right both toggle the tab, since
        /// with two tabs either direction lands on the other one.
        /// </summary>
        [Header("Buttons")]
        [SerializeField] private Button buildButton;
        [SerializeField] private Button exchangeButton;
        [SerializeField] private Button shopTabButton;
        [SerializeField] private Button upgradeTabButton;
        [SerializeField] private Button upArrow;
        [SerializeField] private Button downArrow;
        [SerializeField] private Button leftArrow;
        [SerializeField] private Button rightArrow;

        /// <summary>
        /// The whole resource block is hidden at max level. Each required count turns the
        /// unupgradable color when the owned count is below it.
        /// </summary>
        [Header("Resource")]
        [SerializeField] private GameObject resourceRootObject;
        [SerializeField] private Text requiredWood;
        [SerializeField] private Text requiredIron;
        [SerializeField] private Text requiredGold;
        [SerializeField] private Text ownedWood;
        [SerializeField] private Text ownedIron;
        [SerializeField] private Text ownedGold;
        [SerializeField] private Color resourceUpgradableColor;
        [SerializeField] private Color resourceUnUpgradableColor;

        [Header("Description")]
        [SerializeField] private RectTransform verticalLayoutGroup;
        [SerializeField] private Text buildingNameText;
        [SerializeField] private Text levelText;
        [SerializeField] private Text currentEffectText;
        [SerializeField] private Text nextLevelEffect;

        /// <summary>
        /// prevBuilding and nextBuilding are Images that also carry a Button, used as the arrows to
        /// the neighbouring building menus.
        /// </summary>
        [Header("Tween Object")]
        [SerializeField] private Image backgroundAlpha;
        [SerializeField] private Image backgroundImage;
        [SerializeField] private GameObject buildingNameBar;
        [SerializeField] private GameObject resourceBar;
        [SerializeField] private CanvasGroup borderCanvasGroup;
        [SerializeField] private CanvasGroup resourceCanvasGroup;
        [SerializeField] private RectTransform leftProps;
        [SerializeField] private RectTransform rightProps;
        [SerializeField] private Image prevBuilding;
        [SerializeField] private Image nextBuilding;

        /// <summary>
        /// Taken from the same GameObject in Awake so it exists before Start hands it this
        /// controller.
        /// </summary>
        private WindmillInputHandler _inputHandler;

        /// <summary>
        /// Counts toResource to receive, not the cost. It is reset to 0 on each show and after each
        /// trade, and clamped to 0..GetMaxExchangeAmount().
        /// </summary>
        private int _exchangeAmount = 0;
        /// <summary>
        /// 0 is the shop tab and 1 is the upgrade tab. It is chosen again from the windmill level
        /// on every show.
        /// </summary>
        private int _tabIndex = 0;

        private void Awake()
        {
            // Requires a WindmillInputHandler on this GameObject; without one, Setup in Start
            // throws on null.
            _inputHandler = GetComponent<WindmillInputHandler>();
        }

        private void Start()
        {
            _inputHandler.Setup(this);

            rootObject.SetActive(false);

            buildButton.onClick.AddListener(OnBuildButtonClick);
            exchangeButton.onClick.AddListener(OnClickExchange);
            // The false argument keeps these clicks subject to the input lock, so they are ignored
            // during a tab fade.
            shopTabButton.onClick.AddListener(() => OnClickTabButton(0, false));
            upgradeTabButton.onClick.AddListener(() => OnClickTabButton(1, false));

            prevBuilding.GetComponent<Button>().onClick.AddListener(() => OnClickLeftRightArrow(-1));
            nextBuilding.GetComponent<Button>().onClick.AddListener(() => OnClickLeftRightArrow(1));

            // Each click moves the amount by one unit of toResource; OnHorizontal clamps the
            // result.
            upArrow.onClick.AddListener(() => OnHorizontal(1));
            downArrow.onClick.AddListener(() => OnHorizontal(-1));

            leftArrow.onClick.AddListener(OnToggleTabButton);
            rightArrow.onClick.AddListener(OnToggleTabButton);
        }

        public void ShowDisplay(bool isPlayStartAnimation)
        {
            rootObject.SetActive(true);
            ConstantData.currentBuildingIndex = 2;

            // Resetting here, before TweenObject opens the shop tab, lets UpdateExchangeDisplay
            // show 0 instead of the last visit's amount.
            _exchangeAmount = 0;

            // Owned counts come first, then TweenObject picks the tab, then UpdateDisplay fills
            // the upgrade texts, even when the shop tab is showing.
            UpdateResourceDisplay();
            TweenObject(isPlayStartAnimation);
            UpdateDisplay(false);
        }

        private void TweenObject(bool isPlayAnimation)
        {
            // The background fade and the name-bar scale play only with the start animation;
            // otherwise those objects keep whatever state they already had.
            if (isPlayAnimation)
            {
                backgroundAlpha.color = Color.clear;
                // The parsed hex color keeps its RGB, and the tween target replaces its alpha with
                // 0.85.
                ColorUtility.TryParseHtmlString("#100B17", out Color hexToColor);

                LeanTween.color(backgroundAlpha.GetComponent<RectTransform>(), new Color(hexToColor.r, hexToColor.g, hexToColor.b, 0.85f), LeanTweenHelper.ConvertFrameToSeconds(5, 30));
                // fillAmount from 0 to 1 reveals the background, which only takes effect if that
                // Image uses a filled type.
                LeanTween.value(gameObject, 0, 1, LeanTweenHelper.ConvertFrameToSeconds(7, 30)).setOnUpdate((float fill) =>
                {
                    backgroundImage.fillAmount = fill;
                }).setEase(LeanTweenType.easeOutExpo);

                buildingNameBar.transform.localScale = new Vector2(0, 1);
                LeanTween.scaleX(buildingNameBar, 1, LeanTweenHelper.ConvertFrameToSeconds(4, 30)).setDelay(LeanTweenHelper.ConvertFrameToSeconds(4, 30)).setEase(LeanTweenType.easeOutExpo);
            }

            // These alphas are reset on every show, whatever the flag, so this fade and its input
            // unlock always run.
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

            // Nothing can be traded before the windmill is built, so a level-0 windmill opens on
            // the upgrade tab.
            _tabIndex = ConstantData.BuildingLevel[(int)BuildingTypeEnum.Windmill] > 0 ? 0 : 1;
            // Passing true skips the panel fade and its unlock, leaving the unlock to the border
            // fade above.
            if (ConstantData.BuildingLevel[(int)BuildingTypeEnum.Windmill] > 0)
            {
                TweenShopMenu(true);
            }
            else
            {
                TweenUpgradeMenu(true);
            }

            // Left Prop
            Transform leftPropTransform = leftProps.transform;
            // The current position is where the prop comes to rest. With x = 100 and a rect width
            // of 50, the end is 150; the tween lerps with 1 - time, so the prop starts at 150 and
            // settles at 100.
            Vector3 startPositionLeftProps = leftPropTransform.position;
            Vector2 endPositionLeftProps = new Vector2(startPositionLeftProps.x + leftProps.rect.width, startPositionLeftProps.y);
            leftPropTransform.position = startPositionLeftProps;

            Image leftPropsImage = leftProps.GetComponent<Image>();
            // Keeps the image's RGB and zeroes only its alpha, so the tween can raise alpha alone.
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

            // Shares the 5-frame delay of the border fade, so the props and border appear
            // together.
            LeanTween.value(gameObject, 0f, 1f, LeanTweenHelper.ConvertFrameToSeconds(7, 30)).setDelay(LeanTweenHelper.ConvertFrameToSeconds(5, 30)).setOnUpdate((float time) =>
            {
                // The props slide back from one rect width outward while fading in.
                leftProps.transform.position = Vector2.Lerp(startPositionLeftProps, endPositionLeftProps, 1f - time);
                leftPropsImage.color = new Color(leftPropsAlphaZero.r, leftPropsAlphaZero.g, leftPropsAlphaZero.b, time);

                rightProps.transform.position = Vector2.Lerp(startPositionRightProps, endPositionRightProps, 1f - time);
                rightPropsImage.color = new Color(rightPropsAlphaZero.r, rightPropsAlphaZero.g, rightPropsAlphaZero.b, time);
            }).setEase(LeanTweenType.easeOutExpo);

            // The building arrows fade in only with the start animation; otherwise their alpha is
            // left as it was.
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
            // The active tab shows at full alpha and the other at 0.28.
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

            // Reached only when the windmill level is above 0, either from TweenObject or after
            // OnClickTabButton's level check. That condition is required by GetExchangeRate's
            // level - 1 index.
            UpdateExchangeDisplay();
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

            // The resource bar replays its scale-in each time the upgrade tab is shown.
            resourceBar.transform.localScale = new Vector2(0, 1);
            LeanTween.scaleX(resourceBar, 1, LeanTweenHelper.ConvertFrameToSeconds(4, 30)).setDelay(LeanTweenHelper.ConvertFrameToSeconds(3, 30)).setEase(LeanTweenType.easeOutExpo);

            UpdateDisplay(false);
        }
        /// <summary>
        /// The current level's rate; only read on the shop tab, which needs the windmill built.
        /// </summary>
        private int GetExchangeRate()
        {
            // Level 3 reads entry 2, so the array needs an entry for every level the windmill can
            // reach.
            return exchangeRateEachLevel[ConstantData.BuildingLevel[(int)BuildingTypeEnum.Windmill] - 1];
        }

        /// <summary>
        /// Most of toResource the banked fromResource pays for. With 25 wood at rate 10, that is 2.
        /// </summary>
        private int GetMaxExchangeAmount()
        {
            // Integer division rounds down, and each rate entry must be positive, since a zero
            // would divide by zero.
            return GetResourceAmount(fromResource) / GetExchangeRate();
        }

        private void UpdateExchangeDisplay()
        {
            // The amount is kept within what can be paid, also after a rate or resource change.
            _exchangeAmount = Mathf.Clamp(_exchangeAmount, 0, GetMaxExchangeAmount());

            // Uses the enum names, e.g. "10 Wood : 1 Iron".
            exchangeRateText.text = $"{GetExchangeRate()} {fromResource} : 1 {toResource}";
            // The total price, e.g. amount 2 at rate 10 shows 20.
            exchangeCostText.text = (_exchangeAmount * GetExchangeRate()).ToString();
            exchangeAmountText.text = _exchangeAmount.ToString();
        }

        private int GetResourceAmount(ResourceTypeEnum resourceType)
        {
            switch (resourceType)
            {
                case ResourceTypeEnum.Wood:
                    return ConstantData.ResourceAmountWood;
                case ResourceTypeEnum.Iron:
                    return ConstantData.ResourceAmountIron;
                default:
                    return ConstantData.ResourceAmountGold;
            }
        }

        /// <summary>
        /// A negative amount subtracts; OnClickExchange passes minus the cost for fromResource.
        /// </summary>
        private void AddResourceAmount(ResourceTypeEnum resourceType, int amount)
        {
            switch (resourceType)
            {
                case ResourceTypeEnum.Wood:
                    ConstantData.ResourceAmountWood += amount;
                    break;
                case ResourceTypeEnum.Iron:
                    ConstantData.ResourceAmountIron += amount;
                    break;
                default:
                    ConstantData.ResourceAmountGold += amount;
                    break;
            }
        }

        private void UpdateDisplay(bool isRequiredResetIndex)
        {
            var manager = BuildingDataManager.Instance;
            var windmillData = manager.GetBuildingData(BuildingTypeEnum.Windmill);
            int currentLevel = ConstantData.BuildingLevel[(int)BuildingTypeEnum.Windmill];
            bool isBuildingMaxLevel = manager.IsBuildingMaxLevel(BuildingTypeEnum.Windmill);

            // At max level there is no next cost, so the cost block and the build button are
            // hidden and the requirement lookup below is skipped.
            resourceRootObject.SetActive(!isBuildingMaxLevel);
            buildButton.gameObject.SetActive(!isBuildingMaxLevel);

            if (!isBuildingMaxLevel)
            {
                bool enoughResourceToBuild = manager.IsHaveEnoughResourceToBuild(BuildingTypeEnum.Windmill);
                // Both enabled and interactable follow the manager's affordability check. When
                // unaffordable, the button and two of its images turn the gray parsed below.
                buildButton.gameObject.GetComponent<Button>().enabled = enoughResourceToBuild;

                ColorUtility.TryParseHtmlString("#2C2C2C", out Color hexToColor);
                buildButton.GetComponent<Image>().color = enoughResourceToBuild ? Color.white : hexToColor;
                // GetComponentsInChildren also returns the button's own Image, so entries 1 and 2
                // are two further Images. A button with fewer than three Images throws here.
                buildButton.GetComponentsInChildren<Image>()[1].color = enoughResourceToBuild ? Color.white : hexToColor;
                buildButton.GetComponentsInChildren<Image>()[2].color = enoughResourceToBuild ? Color.white : hexToColor;

                buildButton.GetComponent<Button>().interactable = enoughResourceToBuild;

                // Entry N of the requirement array is the cost of going from level N to N + 1.
                BuildingResourceRequirement requirement = windmillData.BuildingResourceRequirementForEachLevel[currentLevel];
                requiredWood.text = requirement.RequiredWood.ToString();
                // Each count is colored on its own against the bank, so one red count marks the
                // missing resource while the button follows the combined check.
                requiredWood.color = ConstantData.ResourceAmountWood < requirement.RequiredWood ? resourceUnUpgradableColor : resourceUpgradableColor;

                requiredIron.text = requirement.RequiredIron.ToString();
                requiredIron.color = ConstantData.ResourceAmountIron < requirement.RequiredIron ? resourceUnUpgradableColor : resourceUpgradableColor;

                requiredGold.text = requirement.RequiredGold.ToString();
                requiredGold.color = ConstantData.ResourceAmountGold < requirement.RequiredGold ? resourceUnUpgradableColor : resourceUpgradableColor;
            }

            buildingNameText.text = windmillData.buildingName;

            currentEffectText.text = string.Empty;
            // At level 0 there are no reached descriptions, so a fixed message replaces the loop.
            if (currentLevel == 0)
            {
                currentEffectText.text = "Level 0 : This building has no effect yet.";
            }
            else
            {
                // Every description already reached, joined by newlines with no trailing one.
                for (int i = 0; i < currentLevel; i++)
                {
                    currentEffectText.text += windmillData.UpgradeDescription[i];
                    if (i < currentLevel - 1)
                    {
                        currentEffectText.text += "\n";
                    }
                }
            }

            if (isBuildingMaxLevel)
            {
                // The length of the requirement array serves as the max level, e.g. " Level 3/3 –
                // MAXED OUT".
                levelText.text = " Level " + currentLevel.ToString() + "/" + windmillData.BuildingResourceRequirementForEachLevel.Length.ToString() + " – MAXED OUT";
                nextLevelEffect.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                levelText.text = " Level " + currentLevel.ToString() + "/" + windmillData.BuildingResourceRequirementForEachLevel.Length.ToString();
                nextLevelEffect.transform.parent.gameObject.SetActive(true);
                nextLevelEffect.text = string.Empty;

                // Lists the descriptions not yet reached, each with a trailing newline: level 1
                // with A, B and C gives "B\nC\n".
                for (int i = currentLevel; i < windmillData.UpgradeDescription.Length; i++)
                {
                    nextLevelEffect.text += $"{windmillData.UpgradeDescription[i]}\n";
                }
            }

            // The rebuild waits for the end of the frame so the layout group measures the texts
            // set above.
            StartCoroutine(ForceRefreshCanvas(verticalLayoutGroup.transform as RectTransform));

            UpdateResourceDisplay();
        }

        IEnumerator ForceRefreshCanvas(RectTransform rectTransform)
        {
            yield return new WaitForEndOfFrame();
            LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
        }

        private void UpdateResourceDisplay()
        {
            ownedWood.text = ConstantData.ResourceAmountWood.ToString();
            ownedIron.text = ConstantData.ResourceAmountIron.ToString();
            ownedGold.text = ConstantData.ResourceAmountGold.ToString();
        }

        private void Update()
        {
            // While UIController holds the lock, for example during a fade, no input reaches the
            // handler.
            if (UIController.instance.IsMenuInputLocked(UIType.Windmill))
            {
                return;
            }

            _inputHandler.HandleInput();
        }

        /// <summary>
        /// Changes the amount to receive by amountChange, which grows while a direction is held,
        /// and stops at 0 and at what can be paid.
        /// </summary>
        public void OnHorizontal(int amountChange)
        {
            // The upgrade tab has no trade amount, so changes are dropped there without a sound.
            if (UIController.instance.IsMenuInputLocked(UIType.Windmill) || _tabIndex == 1)
            {
                // on upgrade tab
                return;
            }

            // With a max of 2 and the amount already at 2, +1 clamps back to 2, no change is made
            // and the disabled sound plays.
            int newAmount = Mathf.Clamp(_exchangeAmount + amountChange, 0, GetMaxExchangeAmount());
            if (newAmount == _exchangeAmount)
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuHover);

            _exchangeAmount = newAmount;
            UpdateExchangeDisplay();
        }

        public void OnClickLeftRightArrow(int changeIndex)
        {
            if (UIController.instance.IsMenuInputLocked(UIType.Windmill))
            {
                return;
            }

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuEnter);

            // The current menu closes before the neighbour opens: a negative change goes to the
            // tavern, anything else to the marketplace.
            UIController.instance.CloseMenu();
            // The windmill sits between the tavern on its left and the marketplace on its right.
            UIController.instance.ShowMenu(changeIndex < 0 ? UIType.Tavern : UIType.Marketplace, false);
        }

        public void OnToggleTabButton()
        {
            // Maps 0 to 1 and 1 to 0.
            int toggleTabButton = (_tabIndex + 1) % 2;
            OnClickTabButton(toggleTabButton, false);
        }

        private void OnClickTabButton(int tabIndex, bool isIgnoreLockInput)
        {
            // A true isIgnoreLockInput lets a switch through during a lock; every call here passes
            // false.
            if (UIController.instance.IsMenuInputLocked(UIType.Windmill) && !isIgnoreLockInput)
            {
                return;
            }

            // A level-0 windmill keeps the upgrade tab; choosing the open tab does nothing.
            if (_tabIndex == tabIndex || ConstantData.BuildingLevel[(int)BuildingTypeEnum.Windmill] <= 0)
            {
                return;
            }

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

        public void OnConfirmSelectedButton()
        {
            // Routes confirm by tab. Each target checks the lock and its own conditions, playing
            // the disabled sound when refused.
            if (_tabIndex == 0)
            {
                OnClickExchange();
            }
            else
            {
                OnBuildButtonClick();
            }
        }

        public void OnBackToTownClick()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.Windmill))
            {
                return;
            }

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuExit);

            UIController.instance.CloseMenu();
            UIController.instance.ShowMenu(UIType.BuildingHub, false);
        }

        private void OnBuildButtonClick()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.Windmill))
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            // Each refusal (locked, maxed, unaffordable) plays the disabled sound and leaves
            // resources and level untouched.
            if (BuildingDataManager.Instance.IsBuildingMaxLevel(BuildingTypeEnum.Windmill))
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            if (!BuildingDataManager.Instance.IsHaveEnoughResourceToBuild(BuildingTypeEnum.Windmill))
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuSelect);
            // Pays, levels up and refreshes this menu, the town sprite and the hub counts, then
            // saves last so the save holds both the spent resources and the new level.
            BuildingDataManager.Instance.ReduceResourceForBuild(BuildingTypeEnum.Windmill);
            BuildingDataManager.Instance.UpgradeBuilding(BuildingTypeEnum.Windmill);
            UpdateDisplay(false);

            UIController.instance.UpdateBuildingSprite(BuildingTypeEnum.Windmill);
            UIController.instance.UpdateBuildingResourceDisplay();
            SaveController.Instance.Save();
        }

        /// <summary>
        /// Pays amount times the rate in fromResource and banks amount of toResource; nothing to
        /// trade plays the disabled sound.
        /// </summary>
        private void OnClickExchange()
        {
            // A zero amount, such as right after a trade or with too little fromResource to pay
            // one unit, refuses with the disabled sound.
            if (UIController.instance.IsMenuInputLocked(UIType.Windmill) || _exchangeAmount <= 0)
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            // Amount 2 at rate 10 takes 20 fromResource and adds 2 toResource. The clamps in
            // OnHorizontal and UpdateExchangeDisplay keep the cost within the banked amount.
            AddResourceAmount(fromResource, -_exchangeAmount * GetExchangeRate());
            AddResourceAmount(toResource, _exchangeAmount);
            // Cleared before the displays refresh, so the amount and cost texts show 0 and the
            // next trade starts from nothing.
            _exchangeAmount = 0;

            UpdateExchangeDisplay();
            UpdateResourceDisplay();
            UIController.instance.UpdateBuildingResourceDisplay();
            // Saved once both resource changes are applied, so the saved state never holds a
            // half-done trade.
            SaveController.Instance.Save();

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuSelect);
        }

        public void TeardownDisplay()
        {
            // Input stays locked while the menu is hidden; the next screen's tween unlocks it.
            UIController.instance.SetIsLockInput(true);

            rootObject.SetActive(false);

            // Held axes are released 0.1 s after closing, so a direction still held does not act
            // on the next screen.
            LeanTween.delayedCall(0.1f, () => InputMapper.Instance.ForceAxisUp());

            // Closing saves as well, so trades and upgrades made in this visit are written even
            // without any other save point.
            SaveController.Instance.Save();
        }
    }
}
