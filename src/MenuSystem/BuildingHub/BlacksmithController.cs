/*
 * Runs the blacksmith menu. Start wires every button and builds the weapon entries once,
 * ShowDisplay opens the menu with entrance tweens and fills the texts from BuildingDataManager and
 * ConstantData, and TeardownDisplay hides it again. Keyboard or pad input reaches
 * BlacksmithInputHandler from Update only while UIController has not locked this menu, and each
 * action handler checks the same lock. Switching tabs locks input, and the new panel's fade
 * unlocks it when it completes; on opening, the entrance fade does this instead. Buying a weapon
 * or upgrading the building spends the resources held in ConstantData, refreshes the entries and
 * texts, and saves at once.
 */
using System.Collections;
using System.Collections.Generic;
using AudioSystem;
using DataManagerSystem;
using InputSystem;
using ItemSystem;
using MenuSystem.BuildingHub.Blacksmith;
using SaveSystem;
using SkillSystem;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace MenuSystem.BuildingHub
{
    /// <summary>
    /// Menu for the blacksmith. The shop tab (0) lists one entry per weapon, unlocked with gold
    /// once the blacksmith reaches the weapon's building requirement; the upgrade tab (1) spends
    /// resources to level up the blacksmith. _index is the selected entry, which is also the
    /// weapon index.
    /// </summary>
    public class BlacksmithController : MonoBehaviour, IMenuUI, IButtonOwner
    {
        /// <summary>
        /// Parent of the whole menu: Start hides it and ShowDisplay shows it.
        /// </summary>
        [Header("Root Object")]
        [SerializeField] private GameObject rootObject;

        [Header("Panel")]
        [SerializeField] private GameObject shopPanel;
        [SerializeField] private Transform weaponRootTransform;
        [SerializeField] private GameObject weaponPrefab;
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
        [SerializeField] private Image prevBuilding;
        [SerializeField] private Image nextBuilding;

        private BlacksmithInputHandler _inputHandler;

        /// <summary>
        /// Weapon entries in WeaponTypeEnum order, so list position i is weapon i and skill i;
        /// every index in this class relies on that.
        /// </summary>
        private List<ISelectable> _allButtons = new List<ISelectable>();
        private int _index = 0;
        /// <summary>
        /// 0 is the shop tab and 1 the upgrade tab; OnVertical and OnConfirmSelectedButton branch
        /// on it.
        /// </summary>
        private int _tabIndex = 0;

        private void Awake()
        {
            // Fetched in Awake so the handler exists before Start passes this controller to it.
            _inputHandler = GetComponent<BlacksmithInputHandler>();
        }

        private void Start()
        {
            _inputHandler.Setup(this);

            // The menu starts hidden; ShowDisplay is what reveals it.
            rootObject.SetActive(false);

            buildButton.onClick.AddListener(OnBuildButtonClick);
            shopTabButton.onClick.AddListener(() => OnClickTabButton(0, false));
            upgradeTabButton.onClick.AddListener(() => OnClickTabButton(1, false));

            prevBuilding.GetComponent<Button>().onClick.AddListener(() => OnClickChangeBuilding(-1));
            nextBuilding.GetComponent<Button>().onClick.AddListener(() => OnClickChangeBuilding(1));

            upArrow.onClick.AddListener(() => OnVertical(-1));
            downArrow.onClick.AddListener(() => OnVertical(1));

            // With only two tabs, the left and right arrows both switch to the other tab.
            leftArrow.onClick.AddListener(OnToggleTabButton);
            rightArrow.onClick.AddListener(OnToggleTabButton);

            // Entries are built once here and reused on every visit; later openings only refresh
            // their state.
            GenerateButton();
        }

        /// <summary>
        /// One entry per WeaponTypeEnum value; weapon i is skill i, as in the weapon selection.
        /// </summary>
        private void GenerateButton()
        {
            // The entry count equals the number of values in WeaponTypeEnum, and each index is
            // also passed to GetSkillDetail.
            for (int i = 0; i < System.Enum.GetValues(typeof(WeaponTypeEnum)).Length; i++)
            {
                SkillDetailSciptableObject skillDetail = ItemDataManager.Instance.GetSkillDetail(i);

                var weaponButton = Instantiate(weaponPrefab, weaponRootTransform).GetComponent<BlacksmithWeaponController>();
                weaponButton.name = ((WeaponTypeEnum)i).ToString();
                // The first skill attribute supplies the entry's name and description, and the
                // cost is shown as plain text.
                weaponButton.SetupButtonData((WeaponTypeEnum)i, skillDetail.itemIcon, skillDetail.SkillAttributeList[0].DetailAttribute.Name,
                    skillDetail.SkillAttributeList[0].DetailAttribute.description, skillDetail.itemCost.ToString());
                weaponButton.Setup(i, this);

                // A fresh local per iteration, so each listener keeps its own index.
                int targetIndex = i;
                weaponButton.GetComponent<Button>().onClick.AddListener(() => OnClickBuyWeapon(targetIndex));

                _allButtons.Add(weaponButton);
                // Each new entry starts unselected; after the loop the entry at _index, 0 at
                // start, is highlighted.
                _allButtons[i].SetUnSelected();
            }

            _allButtons[_index].SetSelected();
        }

        public void ShowDisplay(bool isPlayStartAnimation)
        {
            rootObject.SetActive(true);
            ConstantData.currentBuildingIndex = 5;

            // Owned resources are refreshed first, then the tweens run and pick the tab, then the
            // upgrade texts are filled.
            UpdateResourceDisplay();
            TweenObject(isPlayStartAnimation);
            UpdateDisplay(false);
        }

        private void TweenObject(bool isPlayAnimation)
        {
            if (isPlayAnimation)
            {
                backgroundAlpha.color = Color.clear;
                // Only the RGB of the parsed color is used; the tween below replaces its alpha
                // with 0.85, so the backdrop stays partly see-through.
                ColorUtility.TryParseHtmlString("#100B17", out Color hexToColor);

                LeanTween.color(backgroundAlpha.GetComponent<RectTransform>(), new Color(hexToColor.r, hexToColor.g, hexToColor.b, 0.85f), LeanTweenHelper.ConvertFrameToSeconds(5, 30));
                // The background image is revealed by its fill amount, which rises from 0 to 1.
                LeanTween.value(gameObject, 0, 1, LeanTweenHelper.ConvertFrameToSeconds(7, 30)).setOnUpdate((float fill) =>
                {
                    backgroundImage.fillAmount = fill;
                }).setEase(LeanTweenType.easeOutExpo);

                // The name bar starts with zero horizontal scale and grows to full width after a
                // short delay.
                buildingNameBar.transform.localScale = new Vector2(0, 1);
                LeanTween.scaleX(buildingNameBar, 1, LeanTweenHelper.ConvertFrameToSeconds(4, 30)).setDelay(LeanTweenHelper.ConvertFrameToSeconds(4, 30)).setEase(LeanTweenType.easeOutExpo);
            }

            // These fades run on every opening, with or without the start animation, and the
            // completion of this fade is what unlocks input when the menu opens.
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

            // Nothing can be unlocked before the blacksmith is built, so a level-0 blacksmith
            // opens on the upgrade tab.
            _tabIndex = ConstantData.BuildingLevel[(int)BuildingTypeEnum.Blacksmith] > 0 ? 0 : 1;
            // Passing true skips the panel's own fade and unlock, which are left to the entrance
            // tween above.
            if (ConstantData.BuildingLevel[(int)BuildingTypeEnum.Blacksmith] > 0)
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
            // The left prop's end point lies one rect width to the right of where it rests now.
            Vector2 endPositionLeftProps = new Vector2(startPositionLeftProps.x + leftProps.rect.width, startPositionLeftProps.y);
            leftPropTransform.position = startPositionLeftProps;

            Image leftPropsImage = leftProps.GetComponent<Image>();
            Color leftPropsAlphaZero = leftPropsImage.color;
            // Only the alpha changes: the prop keeps its RGB and starts invisible.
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

            // Time runs from 0 to 1, so Lerp with 1 - time begins at the offset end point and
            // finishes at the stored start, leaving each prop where it was before the tween.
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
                // The building arrows fade in only with the start animation; otherwise they keep
                // their current color.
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
            // The active tab is drawn at full alpha and the other tab at 0.28.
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

            // Opening the shop refreshes the sold-out, lock, price and new-tag state of every
            // entry.
            UpdateButtonStatus();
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

            // The resource bar grows again from zero width on every switch to the upgrade tab,
            // including the first opening.
            resourceBar.transform.localScale = new Vector2(0, 1);
            LeanTween.scaleX(resourceBar, 1, LeanTweenHelper.ConvertFrameToSeconds(4, 30)).setDelay(LeanTweenHelper.ConvertFrameToSeconds(3, 30)).setEase(LeanTweenType.easeOutExpo);

            // Refreshes the upgrade costs and effect texts for the current blacksmith level.
            UpdateDisplay(false);
        }
        /// <summary>
        /// Bought weapons show sold out, weapons above the blacksmith level show the lock, and the
        /// "new" tag marks weapons that a blacksmith upgrade made available since the last visit.
        /// </summary>
        private void UpdateButtonStatus()
        {
            int blacksmithLevel = ConstantData.BuildingLevel[(int)BuildingTypeEnum.Blacksmith];

            for (int i = 0; i < _allButtons.Count; i++)
            {
                SkillDetailSciptableObject skillDetail = ItemDataManager.Instance.GetSkillDetail(i);
                var weaponButton = _allButtons[i].GameObject().GetComponent<BlacksmithWeaponController>();

                bool isBought = ConstantData.UnlockedWeapon[(int)weaponButton.GetWeaponEnum()];
                // A weapon needs a blacksmith level at least equal to its requirement: a
                // requirement of 2 at level 1 is locked, at level 2 it is not.
                bool isLocked = blacksmithLevel < skillDetail.buildingUnlockRequirement;

                // SetEnable also receives the selected index along with the sold-out state.
                weaponButton.SetEnable(!isBought, _index);
                weaponButton.SetLocked(isLocked);
                // The price shows as affordable when the cost does not exceed the gold held, so a
                // cost of 100 with 100 gold counts as affordable.
                weaponButton.SetPriceColor(skillDetail.itemCost <= ConstantData.ResourceAmountGold);
                // The flag is looked up by the weapon's requirement level, not its weapon index,
                // so every weapon with the same requirement shares one flag.
                weaponButton.SetNewTag(!isBought && !isLocked && ConstantData.IsUnlockWeaponFirstTime[skillDetail.buildingUnlockRequirement]);
            }
        }

        private void UpdateDisplay(bool isRequiredResetIndex)
        {
            var manager = BuildingDataManager.Instance;
            var blacksmithData = manager.GetBuildingData(BuildingTypeEnum.Blacksmith);
            int currentLevel = ConstantData.BuildingLevel[(int)BuildingTypeEnum.Blacksmith];
            bool isBuildingMaxLevel = manager.IsBuildingMaxLevel(BuildingTypeEnum.Blacksmith);

            // At max level the costs and build button are hidden, and the requirement array is
            // never indexed.
            resourceRootObject.SetActive(!isBuildingMaxLevel);
            buildButton.gameObject.SetActive(!isBuildingMaxLevel);

            if (!isBuildingMaxLevel)
            {
                bool enoughResourceToBuild = manager.IsHaveEnoughResourceToBuild(BuildingTypeEnum.Blacksmith);
                // Both enabled and interactable follow the same resource check, and when resources
                // fall short the button's images darken to the parsed gray.
                buildButton.gameObject.GetComponent<Button>().enabled = enoughResourceToBuild;

                ColorUtility.TryParseHtmlString("#2C2C2C", out Color hexToColor);
                buildButton.GetComponent<Image>().color = enoughResourceToBuild ? Color.white : hexToColor;
                // GetComponentsInChildren includes the button's own Image first, so indices 1 and
                // 2 are the next two images below it.
                buildButton.GetComponentsInChildren<Image>()[1].color = enoughResourceToBuild ? Color.white : hexToColor;
                buildButton.GetComponentsInChildren<Image>()[2].color = enoughResourceToBuild ? Color.white : hexToColor;

                buildButton.GetComponent<Button>().interactable = enoughResourceToBuild;

                // Entry N of the requirement array is the cost of going from level N to N + 1.
                BuildingResourceRequirement requirement = blacksmithData.BuildingResourceRequirementForEachLevel[currentLevel];
                requiredWood.text = requirement.RequiredWood.ToString();
                // Each cost takes the un-upgradable color only when the amount owned is below it;
                // an exact match counts as enough.
                requiredWood.color = ConstantData.ResourceAmountWood < requirement.RequiredWood ? resourceUnUpgradableColor : resourceUpgradableColor;

                requiredIron.text = requirement.RequiredIron.ToString();
                requiredIron.color = ConstantData.ResourceAmountIron < requirement.RequiredIron ? resourceUnUpgradableColor : resourceUpgradableColor;

                requiredGold.text = requirement.RequiredGold.ToString();
                requiredGold.color = ConstantData.ResourceAmountGold < requirement.RequiredGold ? resourceUnUpgradableColor : resourceUpgradableColor;
            }

            buildingNameText.text = blacksmithData.buildingName;

            // Cleared first because the loop below appends to it.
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
                    currentEffectText.text += blacksmithData.UpgradeDescription[i];
                    if (i < currentLevel - 1)
                    {
                        currentEffectText.text += "\n";
                    }
                }
            }

            if (isBuildingMaxLevel)
            {
                // The denominator is the number of requirement entries, so 3 entries at level 3
                // reads "Level 3/3 – MAXED OUT".
                levelText.text = " Level " + currentLevel.ToString() + "/" + blacksmithData.BuildingResourceRequirementForEachLevel.Length.ToString() + " – MAXED OUT";
                nextLevelEffect.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                levelText.text = " Level " + currentLevel.ToString() + "/" + blacksmithData.BuildingResourceRequirementForEachLevel.Length.ToString();
                nextLevelEffect.transform.parent.gameObject.SetActive(true);
                nextLevelEffect.text = string.Empty;

                // Lists every description not reached yet, from currentLevel to the end, each
                // followed by a newline; at level 1 of 3 that is descriptions 1 and 2.
                for (int i = currentLevel; i < blacksmithData.UpgradeDescription.Length; i++)
                {
                    nextLevelEffect.text += $"{blacksmithData.UpgradeDescription[i]}\n";
                }
            }

            // The layout is rebuilt in a coroutine because the texts changed during this frame.
            StartCoroutine(ForceRefreshCanvas(verticalLayoutGroup.transform as RectTransform));

            UpdateResourceDisplay();
        }

        IEnumerator ForceRefreshCanvas(RectTransform rectTransform)
        {
            // Waiting for the end of the frame lets the new texts settle before the layout group
            // is rebuilt, so the panel's height fits them.
            yield return new WaitForEndOfFrame();
            LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
        }

        private void UpdateResourceDisplay()
        {
            ownedWood.text = ConstantData.ResourceAmountWood.ToString();
            ownedIron.text = ConstantData.ResourceAmountIron.ToString();
            ownedGold.text = ConstantData.ResourceAmountGold.ToString();
            // Gold is shown in both the upgrade panel and the shop panel.
            ownedGoldInShop.text = ConstantData.ResourceAmountGold.ToString();
        }

        private void Update()
        {
            // While the menu is locked, no keyboard or pad input reaches the handler.
            if (UIController.instance.IsMenuInputLocked(UIType.Blacksmith))
            {
                return;
            }

            _inputHandler.HandleInput();
        }

        public void OnVertical(int indexChange)
        {
            if (_tabIndex == 1)
            {
                // on upgrade tab
                return;
            }

            // Wraps both ways: with 5 weapons, entry 0 and -1 give entry 4.
            int newIndex = (_index + indexChange + _allButtons.Count) % _allButtons.Count;
            // Forward wrap as well: with 5 entries, entry 4 and +1 give entry 0.
            SelectButtonWithIndex(newIndex);
        }

        public void SelectButtonWithIndex(int index)
        {
            // Re-selecting the current entry is ignored, so hovering it does not replay the sound.
            if (UIController.instance.IsMenuInputLocked(UIType.Blacksmith) || _index == index)
            {
                return;
            }

            // The hover sound plays only when the selection really changes.
            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuHover);

            // The old entry is deselected before _index changes, so exactly one entry stays
            // highlighted.
            _allButtons[_index].SetUnSelected();
            _index = index;
            _allButtons[_index].SetSelected();
        }

        public void OnClickChangeBuilding(int changeIndex)
        {
            if (UIController.instance.IsMenuInputLocked(UIType.Blacksmith))
            {
                return;
            }

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuEnter);

            // The current menu closes before its neighbour opens.
            UIController.instance.CloseMenu();
            // The blacksmith is the last building of the hub: left goes to the temple and right
            // wraps round to the town hall.
            UIController.instance.ShowMenu(changeIndex < 0 ? UIType.Temple : UIType.TownHall, false);
        }

        public void OnToggleTabButton()
        {
            // 0 becomes 1 and 1 becomes 0.
            int toggleTabButton = (_tabIndex + 1) % 2;
            OnClickTabButton(toggleTabButton, false);
        }

        private void OnClickTabButton(int tabIndex, bool isIgnoreLockInput)
        {
            // isIgnoreLockInput lets a caller switch tabs even while input is locked.
            if (UIController.instance.IsMenuInputLocked(UIType.Blacksmith) && !isIgnoreLockInput)
            {
                return;
            }

            // A level-0 blacksmith keeps the upgrade tab; choosing the open tab does nothing.
            if (_tabIndex == tabIndex || ConstantData.BuildingLevel[(int)BuildingTypeEnum.Blacksmith] <= 0)
            {
                return;
            }

            // Set before the tween call, so the tab state is already switched while the panel
            // fades in.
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
            if (_tabIndex == 0)
            {
                // Confirming invokes the entry's own onClick, so keyboard confirm follows the same
                // purchase path as a mouse click.
                _allButtons[_index].GameObject().GetComponent<Button>().onClick.Invoke();
            }
            else
            {
                // On the upgrade tab, confirming acts as the build button, with the same checks
                // and sounds.
                OnBuildButtonClick();
            }
        }

        public void OnBackToTownClick()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.Blacksmith))
            {
                return;
            }

            // Leaving returns to the building hub menu.
            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuExit);

            UIController.instance.CloseMenu();
            UIController.instance.ShowMenu(UIType.BuildingHub, false);
        }

        private void OnBuildButtonClick()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.Blacksmith))
            {
                // Each refusal plays the disabled sound and changes nothing.
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            if (BuildingDataManager.Instance.IsBuildingMaxLevel(BuildingTypeEnum.Blacksmith))
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            if (!BuildingDataManager.Instance.IsHaveEnoughResourceToBuild(BuildingTypeEnum.Blacksmith))
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuSelect);
            // Resources are spent before the level rises; UpdateDisplay then reads the new level,
            // so it shows the cost of the next step.
            BuildingDataManager.Instance.ReduceResourceForBuild(BuildingTypeEnum.Blacksmith);
            BuildingDataManager.Instance.UpgradeBuilding(BuildingTypeEnum.Blacksmith);
            UpdateDisplay(false);
            // A new blacksmith level can lift the lock of more weapons.
            UpdateButtonStatus();

            // The hub's building sprite and resource totals are brought up to date, then the new
            // state is saved at once.
            UIController.instance.UpdateBuildingSprite(BuildingTypeEnum.Blacksmith);
            UIController.instance.UpdateBuildingResourceDisplay();
            SaveController.Instance.Save();
        }

        /// <summary>
        /// Unlocks the weapon for gold: refused when already unlocked, while the blacksmith is
        /// below the weapon's building requirement, or without enough gold.
        /// </summary>
        private void OnClickBuyWeapon(int index)
        {
            if (UIController.instance.IsMenuInputLocked(UIType.Blacksmith))
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            // Selecting the clicked entry makes _index equal to index, so the lookup below reads
            // the clicked weapon even when a different entry was highlighted.
            SelectButtonWithIndex(index);

            var weaponButton = _allButtons[_index].GameObject().GetComponent<BlacksmithWeaponController>();
            int weaponIndex = (int)weaponButton.GetWeaponEnum();
            SkillDetailSciptableObject skillDetail = ItemDataManager.Instance.GetSkillDetail(weaponIndex);

            // The checks run in order: already unlocked, then blacksmith level, then gold; the
            // first failing check stops the purchase.
            if (ConstantData.UnlockedWeapon[weaponIndex])
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            if (ConstantData.BuildingLevel[(int)BuildingTypeEnum.Blacksmith] < skillDetail.buildingUnlockRequirement)
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            if (ConstantData.ResourceAmountGold < skillDetail.itemCost)
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            // Gold is deducted and the weapon marked unlocked together, and the save below stores
            // both.
            ConstantData.ResourceAmountGold -= skillDetail.itemCost;
            ConstantData.UnlockedWeapon[weaponIndex] = true;

            UpdateResourceDisplay();
            // Refreshes sold-out and affordability for every entry, because the gold total just
            // dropped.
            UpdateButtonStatus();
            UIController.instance.UpdateBuildingResourceDisplay();
            SaveController.Instance.Save();

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuSelect);
        }

        public void TeardownDisplay()
        {
            // Input stays locked while the menu is hidden; the next screen's tween unlocks it.
            UIController.instance.SetIsLockInput(true);

            // Hiding the root stops this menu from being shown; input stays locked from the line
            // above.
            rootObject.SetActive(false);

            // The "new" tags have been seen, so they stop showing on the next visit.
            System.Array.Clear(ConstantData.IsUnlockWeaponFirstTime, 0, ConstantData.IsUnlockWeaponFirstTime.Length);

            // LeanTween calls ForceAxisUp on the input mapper 0.1 seconds later, after the menu is
            // already hidden.
            LeanTween.delayedCall(0.1f, () => InputMapper.Instance.ForceAxisUp());

            // This save also stores the cleared "new" tags.
            SaveController.Instance.Save();
        }
    }
}
