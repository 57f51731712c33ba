/*
 * Drives the temple screen of the building hub, which has two tabs. The shop tab lets the player
 * raise or lower one level per corruption type, and the upgrade tab spends wood, iron and gold to
 * level the temple itself. Start wires the buttons and, half a second later, builds one adjuster
 * row per corruption type. ShowDisplay refreshes every readout from ConstantData, opens the root
 * object and runs the entrance tweens, whose fade-in completion unlocks menu input. Corruption
 * changes and temple upgrades write straight into ConstantData, and upgrading and closing both
 * save.
 */
using System.Collections;
using System.Collections.Generic;
using AudioSystem;
using DataManagerSystem;
using InputSystem;
using ItemSystem.CorruptionSystem;
using MenuSystem.BuildingHub.Temple;
using SaveSystem;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities;

namespace MenuSystem.BuildingHub
{
  /// <summary>
  /// Navigation and confirm requests arrive through the public On... and Select methods. Every
  /// action is ignored while UIController reports the Temple menu input as locked.
  /// </summary>
  public class TempleController : MonoBehaviour, IMenuUI, IButtonOwner
  {
    [Header("Root Object")]
    [SerializeField]
    private GameObject rootObject;

    [Header("Panel")]
    [SerializeField]
    private GameObject shopPanel;

    [SerializeField]
    private Transform corruptionDisplayRootTransform;

    /// <summary>
    /// Prefab instantiated once per corruption type under corruptionDisplayRootTransform; it must
    /// carry a CorruptionAdjusterController.
    /// </summary>
    [SerializeField]
    private GameObject corruptionDisplayPrefabs;

    [SerializeField]
    private Text corruptionRewardDisplay;

    /// <summary>
    /// Filled image showing how far the total corruption level has come toward the last reward
    /// level.
    /// </summary>
    [SerializeField]
    private Image corruptionRewardBarDisplay;

    [Space]
    [SerializeField]
    private GameObject upgradePanel;

    [Header("Buttons")]
    [SerializeField]
    private Button buildButton;

    [SerializeField]
    private Button shopTabButton;

    [SerializeField]
    private Button upgradeTabButton;

    /// <summary>
    /// Despite their names, leftArrow and rightArrow both toggle between the two tabs; moving to
    /// another building goes through prevBuilding and nextBuilding instead.
    /// </summary>
    [SerializeField]
    private Button leftArrow;

    [SerializeField]
    private Button rightArrow;

    [Header("Resource")]
    [SerializeField]
    private GameObject resourceRootObject;

    [SerializeField]
    private Text requiredWood;

    [SerializeField]
    private Text requiredIron;

    [SerializeField]
    private Text requiredGold;

    [SerializeField]
    private Text ownedWood;

    [SerializeField]
    private Text ownedIron;

    [SerializeField]
    private Text ownedGold;

    /// <summary>
    /// Colors for a required-resource text when the owned amount covers it, or falls short.
    /// </summary>
    [SerializeField]
    private Color resourceUpgradableColor;

    [SerializeField]
    private Color resourceUnUpgradableColor;

    [Header("Description")]
    [SerializeField]
    private RectTransform verticalLayoutGroup;

    [SerializeField]
    private Text buildingNameText;

    [SerializeField]
    private Text levelText;

    [SerializeField]
    private Text currentEffectText;

    [SerializeField]
    private Text nextLevelEffect;

    [Header("Tween Object")]
    [SerializeField]
    private Image backgroundAlpha;

    [SerializeField]
    private Image backgroundImage;

    [SerializeField]
    private GameObject buildingNameBar;

    [SerializeField]
    private GameObject resourceBar;

    [SerializeField]
    private CanvasGroup borderCanvasGroup;

    [SerializeField]
    private CanvasGroup resourceCanvasGroup;

    [SerializeField]
    private RectTransform leftProps;

    [SerializeField]
    private RectTransform rightProps;

    /// <summary>
    /// Images that fade in with the entrance; their Button components open the neighbouring
    /// building menus.
    /// </summary>
    [SerializeField]
    private Image prevBuilding;

    [SerializeField]
    private Image nextBuilding;

    private TempleInputHandler _inputHandler;

    /// <summary>
    /// One adjuster per corruption type, in enum order, so a list index doubles as the corruption
    /// type and as the index into ConstantData.CorruptionLevels.
    /// </summary>
    List<ISelectable> _allButtons = new List<ISelectable>();

    /// <summary>
    /// Currently selected adjuster; starts at 0 to match the row GenerateDisplay selects first.
    /// </summary>
    int _index = 0;

    /// <summary>
    /// Active tab: 0 is the shop (corruption) panel and 1 is the upgrade panel.
    /// </summary>
    int _tabIndex = 0;

    private void Awake()
    {
      _inputHandler = GetComponent<TempleInputHandler>();
    }

    void Start()
    {
      // The input handler is set up here rather than in Awake, so the handler fetched in Awake
      // already exists when it receives this controller.
      _inputHandler.Setup(this);

      // The screen stays hidden until ShowDisplay is called.
      rootObject.SetActive(false);

      buildButton.onClick.AddListener(OnBuildButtonClick);
      shopTabButton.onClick.AddListener(() => OnClickTabButton(0, false));
      upgradeTabButton.onClick.AddListener(() => OnClickTabButton(1, false));

      prevBuilding.GetComponent<Button>().onClick.AddListener(() => OnClickLeftRightArrow(-1));
      nextBuilding.GetComponent<Button>().onClick.AddListener(() => OnClickLeftRightArrow(1));
      leftArrow.GetComponent<Button>().onClick.AddListener(() => OnToggleTabButton());
      rightArrow.GetComponent<Button>().onClick.AddListener(() => OnToggleTabButton());

      // The rows are built after a delay; until then _allButtons is empty, so
      // UpdateCorruptionDisplays does nothing.
      LeanTween.delayedCall(.5f, GenerateDisplay);
    }

    private void GenerateDisplay()
    {
      var dataManager = ItemDataManager.Instance;
      // Each loop index is cast to CorruptionTypeEnum, which relies on the enum values running
      // from 0 to count minus 1.
      for (int i = 0; i < System.Enum.GetValues(typeof(CorruptionTypeEnum)).Length; i++)
      {
        var data = dataManager.GetCorruptionDetail((CorruptionTypeEnum)i);

        var displayController = Instantiate(corruptionDisplayPrefabs, corruptionDisplayRootTransform).GetComponent<CorruptionAdjusterController>();
        displayController.name = data.CorruptionType.ToString();
        displayController.SetupData((CorruptionTypeEnum)i);

        // Copies the index for the lambdas, because a for-loop variable is shared across
        // iterations and every callback would otherwise see its final value.
        int targetIndex = i;
        displayController.SetupEvent(
          () => OnClickAdjustCorruption(targetIndex, -1),
          () => OnClickAdjustCorruption(targetIndex, 1)
        );

        displayController.Setup(targetIndex, this);

        _allButtons.Add(displayController);
      }

      // Highlights the first row so the visible selection agrees with _index's starting value of
      // 0.
      _allButtons[0].SetSelected();
    }

    /// <summary>
    /// Refreshes corruption rows, reward bar and owned resources before showing the root object, so
    /// no stale values appear. UpdateDisplay runs last, after TweenObject has chosen the tab.
    /// </summary>
    public void ShowDisplay(bool isPlayStartAnimation)
    {
      UpdateCorruptionDisplays();

      ConstantData.currentBuildingIndex = 4;
      UpdateCorruptionBarDisplay();

      UpdateResourceDisplay();

      rootObject.SetActive(true);

      TweenObject(isPlayStartAnimation);

      UpdateDisplay(false);
    }

    /// <summary>
    /// With isPlayAnimation false, the background, name bar and page arrows keep their current
    /// state, while the border, resource bar and props fade in every time. The border fade's
    /// completion is what unlocks input after the menu opens.
    /// </summary>
    void TweenObject(bool isPlayAnimation)
    {
      // –– Tween background ––
      if (isPlayAnimation)
      {
        // Background starts fully transparent and tweens to the parsed color at 0.85 alpha.
        // Durations throughout are frame counts passed to ConvertFrameToSeconds with 30.
        backgroundAlpha.color = Color.clear;
        Color newColor;
        ColorUtility.TryParseHtmlString("#100B17", out newColor);

        LeanTween.color(
          backgroundAlpha.GetComponent<RectTransform>(),
          new Color(newColor.r, newColor.g, newColor.b, .85f),
          5f.ConvertFrameToSeconds(30f)
        );

        LeanTween.value(this.gameObject, 0, 1, 7f.ConvertFrameToSeconds(30f))
        .setOnUpdate((float fill) =>
        {
          backgroundImage.fillAmount = fill;
        })
        .setEase(LeanTweenType.easeOutExpo);

        // The name bar grows horizontally from zero width, after a delay.
        buildingNameBar.transform.localScale = new Vector2(0, 1);
        LeanTween.scaleX(buildingNameBar, 1, 4f.ConvertFrameToSeconds(30f)).setDelay(4f.ConvertFrameToSeconds(30f)).setEase(LeanTweenType.easeOutExpo);
      }

      // –– Tween left right border + bar info ––
      borderCanvasGroup.alpha = 0;
      resourceCanvasGroup.alpha = 0;
      float opacityFadeDuration = 11f.ConvertFrameToSeconds(30f);
      // Fades border and resource info together after a delay; its completion releases the input
      // lock.
      LeanTween.value(this.gameObject, 0, 1, opacityFadeDuration)
      .setDelay(5f.ConvertFrameToSeconds(30f))
      .setOnUpdate((float alpha) =>
      {
        borderCanvasGroup.alpha = alpha;
        resourceCanvasGroup.alpha = alpha;
      })
      .setEase(LeanTweenType.easeOutExpo)
      .setOnComplete(() =>
      {
        UIController.instance.SetIsLockInput(false);
      });

      // An unbuilt temple (level 0) opens on the upgrade tab and a built one on the shop tab.
      // OnClickTabButton refuses switching at level 0, so an unbuilt temple stays on the upgrade
      // tab.
      _tabIndex = ConstantData.BuildingLevel[(int)BuildingTypeEnum.Temple] > 0 ? 0 : 1;
      if (ConstantData.BuildingLevel[(int)BuildingTypeEnum.Temple] > 0)
      {
        // Passing true skips the panel fade and its unlock, leaving the unlock to the border fade
        // above.
        TweenShopMenu(true);
      }
      else
      {
        TweenUpgradeMenu(true);
      }

      // –– Tween left right props ––
      // Calculate position
      Transform leftPropsTransform = leftProps.transform;
      Vector3 startPositionLeftProps = leftPropsTransform.position;
      // The end point is offset by the props' width. The tween below lerps with 1 - time, so at
      // time 0 the props sit at this offset point and at time 1 they reach their laid-out start
      // position, sliding in while fading up.
      Vector2 endPositionLeftProps = new Vector2(startPositionLeftProps.x + leftProps.rect.width, startPositionLeftProps.y);
      leftPropsTransform.position = startPositionLeftProps;

      Transform rightPropsTransform = rightProps.transform;
      Vector3 startPositionRightProps = rightPropsTransform.position;
      Vector2 endPositionRightProps = new Vector2(startPositionRightProps.x - leftProps.rect.width, startPositionRightProps.y);
      rightPropsTransform.position = startPositionRightProps;

      // Calculate alpha
      Image leftPropsImage = leftProps.GetComponent<Image>();
      Color leftPropsAlphaZero = leftPropsImage.color;
      leftPropsAlphaZero = new Color(leftPropsAlphaZero.r, leftPropsAlphaZero.g, leftPropsAlphaZero.b, 0);
      leftPropsImage.color = leftPropsAlphaZero;

      Image rightPropsImage = rightProps.GetComponent<Image>();
      Color rightPropsAlphaZero = rightPropsImage.color;
      rightPropsAlphaZero = new Color(rightPropsAlphaZero.r, rightPropsAlphaZero.g, rightPropsAlphaZero.b, 0);
      rightPropsImage.color = rightPropsAlphaZero;

      // Props alpha follows the same eased value as their movement, so they are invisible at the
      // far point and opaque at rest.
      LeanTween.value(this.gameObject, 0, 1, 7f.ConvertFrameToSeconds(30f))
      .setDelay(5f.ConvertFrameToSeconds(30f))
      .setOnUpdate((float time) =>
      {
        leftProps.transform.position = Vector2.Lerp(startPositionLeftProps, endPositionLeftProps, 1 - time);
        leftPropsImage.color = new Color(leftPropsAlphaZero.r, leftPropsAlphaZero.g, leftPropsAlphaZero.b, time);

        rightProps.transform.position = Vector2.Lerp(startPositionRightProps, endPositionRightProps, 1 - time);
        rightPropsImage.color = new Color(rightPropsAlphaZero.r, rightPropsAlphaZero.g, rightPropsAlphaZero.b, time);
      })
      .setEase(LeanTweenType.easeOutExpo);

      // –– Tween left right arrow page ––
      if (isPlayAnimation)
      {
        // Page arrows start transparent and fade in together after the shared delay.
        Color leftArrowAlphaZero = prevBuilding.color;
        leftArrowAlphaZero = new Color(leftArrowAlphaZero.r, leftArrowAlphaZero.g, leftArrowAlphaZero.b, 0);
        prevBuilding.color = leftArrowAlphaZero;

        Color rightArrowAlphaZero = nextBuilding.color;
        rightArrowAlphaZero = new Color(rightArrowAlphaZero.r, rightArrowAlphaZero.g, rightArrowAlphaZero.b, 0);
        nextBuilding.color = leftArrowAlphaZero;

        float leftRightArrowFadeDuration = 6f.ConvertFrameToSeconds(30f);
        LeanTween.value(this.gameObject, 0, 1, leftRightArrowFadeDuration)
        .setDelay(5f.ConvertFrameToSeconds(30f))
        .setOnUpdate((float alpha) =>
        {
          prevBuilding.color = new Color(leftArrowAlphaZero.r, leftArrowAlphaZero.g, leftArrowAlphaZero.b, alpha);
          nextBuilding.color = new Color(rightArrowAlphaZero.r, rightArrowAlphaZero.g, rightArrowAlphaZero.b, alpha);
        })
        .setEase(LeanTweenType.easeOutExpo);
      }
    }

    /// <summary>
    /// Dims the upgrade tab to 0.28 alpha and shows the shop panel. When isOnShowFirstTime is false
    /// (a tab switch), the panel fades in and input unlocks on completion, pairing with the lock
    /// set in OnClickTabButton.
    /// </summary>
    void TweenShopMenu(bool isOnShowFirstTime)
    {
      upgradeTabButton.GetComponent<Image>().color = new Color(1, 1, 1, .28f);
      shopTabButton.GetComponent<Image>().color = new Color(1, 1, 1, 1);
      shopPanel.SetActive(true);
      upgradePanel.SetActive(false);

      if (!isOnShowFirstTime)
      {
        CanvasGroup shopPanelCanvas = shopPanel.GetComponent<CanvasGroup>();
        shopPanelCanvas.alpha = 0;
        LeanTween.value(this.gameObject, 0, 1, 5f.ConvertFrameToSeconds(30f))
        .setOnUpdate((float alpha) =>
        {
          shopPanelCanvas.alpha = alpha;
        })
        .setEase(LeanTweenType.easeOutExpo)
        .setOnComplete(() =>
        {
          UIController.instance.SetIsLockInput(false);
        });
      }
    }

    /// <summary>
    /// Mirror of TweenShopMenu for the upgrade panel. It also replays the resource bar scale-in and
    /// refreshes the upgrade details every time the tab is shown.
    /// </summary>
    void TweenUpgradeMenu(bool isOnShowFirstTime)
    {
      shopTabButton.GetComponent<Image>().color = new Color(1, 1, 1, .28f);
      upgradeTabButton.GetComponent<Image>().color = new Color(1, 1, 1, 1);
      shopPanel.SetActive(false);
      upgradePanel.SetActive(true);

      if (!isOnShowFirstTime)
      {
        CanvasGroup upgradePanelCanvas = upgradePanel.GetComponent<CanvasGroup>();
        upgradePanelCanvas.alpha = 0;
        LeanTween.value(this.gameObject, 0, 1, 5f.ConvertFrameToSeconds(30f))
        .setOnUpdate((float alpha) =>
        {
          upgradePanelCanvas.alpha = alpha;
        })
        .setEase(LeanTweenType.easeOutExpo)
        .setOnComplete(() =>
        {
          UIController.instance.SetIsLockInput(false);
        });
      }

      resourceBar.transform.localScale = new Vector2(0, 1);
      LeanTween.scaleX(resourceBar, 1, 4f.ConvertFrameToSeconds(30f)).setDelay(3f.ConvertFrameToSeconds(30f)).setEase(LeanTweenType.easeOutExpo);

      UpdateDisplay(false);
    }

    void UpdateCorruptionDisplays()
    {
      for (int i = 0; i < _allButtons.Count; i++)
      {
        UpdateCorruptionDisplay(i);
      }
    }

    void UpdateCorruptionBarDisplay()
    {
      corruptionRewardDisplay.text = ItemDataManager.Instance.GetCorruptionReward().GetCurrentDescription();
      // Fill is the total level over the reward level count minus one; with 5 reward levels and a
      // total of 2, the fill is 2 / 4 = 0.5.
      corruptionRewardBarDisplay.fillAmount = (float)ConstantData.CorruptionTotalLevel / (ItemDataManager.Instance.GetCorruptionReward().GetTotalRewardLevel() - 1);
    }

    void UpdateCorruptionDisplay(int index)
    {
      // The list holds ISelectable, so the concrete adjuster component is fetched back from its
      // GameObject.
      _allButtons[index].GameObject().GetComponent<CorruptionAdjusterController>().UpdateDescription();
    }

    /// <summary>
    /// Rebuilds the upgrade tab from the temple's current level. Requirements are read at that
    /// level's index, and the level text shows the level over the number of requirement entries. At
    /// max level the resource block, build button and next-level section are hidden.
    /// </summary>
    private void UpdateDisplay(bool isRequiredResetIndex)
    {

      BuildingDetailScriptableObject currentBuildingData = BuildingDataManager.Instance.GetBuildingData(BuildingTypeEnum.Temple);
      int buildingLevelIndex = ConstantData.BuildingLevel[(int)BuildingTypeEnum.Temple];
      bool isTempleMaxLevel = BuildingDataManager.Instance.IsBuildingMaxLevel(BuildingTypeEnum.Temple);

      resourceRootObject.SetActive(!isTempleMaxLevel);
      buildButton.gameObject.SetActive(!isTempleMaxLevel);

      if (!isTempleMaxLevel)
      {
        bool isHaveEnoughResourceForUpgrade = BuildingDataManager.Instance.IsHaveEnoughResourceToBuild(BuildingTypeEnum.Temple);

        // Both the component's enabled flag and interactable are driven by affordability, and the
        // button's own image plus two child images are tinted gray when it cannot be afforded.
        buildButton.gameObject.GetComponent<Button>().enabled = isHaveEnoughResourceForUpgrade;

        Color disabledButtonFilterColor;
        ColorUtility.TryParseHtmlString("#2C2C2C", out disabledButtonFilterColor);

        buildButton.GetComponent<Image>().color = isHaveEnoughResourceForUpgrade ? Color.white : disabledButtonFilterColor;
        buildButton.GetComponentsInChildren<Image>()[1].color = isHaveEnoughResourceForUpgrade ? Color.white : disabledButtonFilterColor;
        buildButton.GetComponentsInChildren<Image>()[2].color = isHaveEnoughResourceForUpgrade ? Color.white : disabledButtonFilterColor;
        buildButton.GetComponent<Button>().interactable = isHaveEnoughResourceForUpgrade;

        requiredWood.text = currentBuildingData.BuildingResourceRequirementForEachLevel[buildingLevelIndex].RequiredWood.ToString();
        // Each requirement turns the short color only when the owned amount is strictly below it;
        // an exact match counts as enough.
        requiredWood.color = ConstantData.ResourceAmountWood < currentBuildingData.BuildingResourceRequirementForEachLevel[buildingLevelIndex].RequiredWood ? resourceUnUpgradableColor : resourceUpgradableColor;

        requiredIron.text = currentBuildingData.BuildingResourceRequirementForEachLevel[buildingLevelIndex].RequiredIron.ToString();
        requiredIron.color = ConstantData.ResourceAmountIron < currentBuildingData.BuildingResourceRequirementForEachLevel[buildingLevelIndex].RequiredIron ? resourceUnUpgradableColor : resourceUpgradableColor;

        requiredGold.text = currentBuildingData.BuildingResourceRequirementForEachLevel[buildingLevelIndex].RequiredGold.ToString();
        requiredGold.color = ConstantData.ResourceAmountGold < currentBuildingData.BuildingResourceRequirementForEachLevel[buildingLevelIndex].RequiredGold ? resourceUnUpgradableColor : resourceUpgradableColor;
      }

      buildingNameText.text = currentBuildingData.buildingName;

      currentEffectText.text = string.Empty;
      // Level 0 gets a fixed message; otherwise descriptions 0 to level-1 are joined with
      // newlines, so level 2 shows entries 0 and 1.
      if (buildingLevelIndex == 0)
      {
        currentEffectText.text = "Level 0 : This building has no effect yet.";
      }
      else
      {
        for (int i = 0; i < buildingLevelIndex; i++)
        {
          currentEffectText.text += currentBuildingData.UpgradeDescription[i];
          if (i < buildingLevelIndex - 1)
          {
            currentEffectText.text += "\n";
          }
        }
      }

      if (isTempleMaxLevel)
      {
        levelText.text = " Level " + ConstantData.BuildingLevel[(int)BuildingTypeEnum.Temple] + "/" + currentBuildingData.BuildingResourceRequirementForEachLevel.Length + " – MAXED OUT";
        nextLevelEffect.transform.parent.gameObject.SetActive(false);
      }
      else
      {
        levelText.text = " Level " + ConstantData.BuildingLevel[(int)BuildingTypeEnum.Temple] + "/" + currentBuildingData.BuildingResourceRequirementForEachLevel.Length;
        nextLevelEffect.transform.parent.gameObject.SetActive(true);
        nextLevelEffect.text = string.Empty;

        // Lists every description from the current level to the end, each followed by a newline;
        // at level 2 of 5 that is entries 2, 3 and 4.
        for (int i = buildingLevelIndex; i < BuildingDataManager.Instance.GetBuildingData(BuildingTypeEnum.Temple).UpgradeDescription.Length; i++)
        {
          nextLevelEffect.text += currentBuildingData.UpgradeDescription[i] + "\n";
        }
      }

      // force refresh layout because there is Update ordering layout bug + the next level info is activate-deactivate
      StartCoroutine(ForceRefreshCanvas(verticalLayoutGroup.transform as RectTransform));


      UpdateResourceDisplay();
    }

    /// <summary>
    /// Waits until the end of the frame so the text and active-state changes are in place, then
    /// rebuilds the layout once.
    /// </summary>
    IEnumerator ForceRefreshCanvas(RectTransform rectTransform)
    {
      yield return new WaitForEndOfFrame();
      LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
    }

    void UpdateResourceDisplay()
    {
      ownedWood.text = ConstantData.ResourceAmountWood.ToString();
      ownedIron.text = ConstantData.ResourceAmountIron.ToString();
      ownedGold.text = ConstantData.ResourceAmountGold.ToString();
    }

    /// <summary>
    /// Input polling is skipped entirely while the Temple menu is locked, such as during tab and
    /// entrance tweens.
    /// </summary>
    void Update()
    {
      if (UIController.instance.IsMenuInputLocked(UIType.Temple))
      {
        return;
      }

      _inputHandler.HandleInput();
    }

    public void OnVertical(int indexChange)
    {
      if (_tabIndex == 1)
      {
        // prevent change vertical selection on upgrade page
        return;
      }

      int selectionCount = _allButtons.Count;
      // Wraps in both directions by adding the count before the modulo; with 5 rows, moving up
      // from 0 gives (0 - 1 + 5) % 5 = 4.
      int nextIndex = (_index + indexChange + selectionCount) % selectionCount;

      SelectButtonWithIndex(nextIndex);
    }

    public void SelectButtonWithIndex(int index)
    {
      // Reselecting the current row returns early, so it plays no hover sound and does not flicker
      // the highlight.
      if (UIController.instance.IsMenuInputLocked(UIType.Temple) || _index == index)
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
      if (UIController.instance.IsMenuInputLocked(UIType.Temple))
      {
        return;
      }

      AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuEnter);
      // Closes this menu before opening the neighbouring building's menu.
      UIController.instance.CloseMenu();
      // A negative change opens the marketplace and any other value opens the blacksmith.
      UIController.instance.ShowMenu(changeIndex < 0 ? UIType.Marketplace : UIType.Blacksmith);
    }

    public void OnToggleTabButton()
    {
      // Flips between 0 and 1: (0 + 1) % 2 = 1 and (1 + 1) % 2 = 0.
      int switchIndex = (_tabIndex + 1) % 2;
      OnClickTabButton(switchIndex, false);
    }

    void OnClickTabButton(int tabIndex, bool isIgnoreLockInput) // 0 is shop, 1 is detail
    {
      if (UIController.instance.IsMenuInputLocked(UIType.Temple) && !isIgnoreLockInput)
      {
        return;
      }

      // Ignores a click on the tab already shown, and any switch while the temple is unbuilt.
      if (_tabIndex == tabIndex || ConstantData.BuildingLevel[(int)BuildingTypeEnum.Temple] <= 0)
      {
        return;
      }

      _tabIndex = tabIndex;

      AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuEnter);
      // Input stays locked until the panel fade started by TweenShopMenu or TweenUpgradeMenu
      // completes.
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
      // On the shop tab, confirm routes through row selection; on the upgrade tab it attempts the
      // build.
      if (_tabIndex == 0)
      {
        SelectButtonWithIndex(_index);
        return;
      }

      OnBuildButtonClick();
    }

    public void OnBackToTownClick()
    {
      if (UIController.instance.IsMenuInputLocked(UIType.Temple))
      {
        return;
      }

      AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuExit);
      UIController.instance.CloseMenu();
      UIController.instance.ShowMenu(UIType.BuildingHub);
    }

    /// <summary>
    /// Each refusal (locked input, max level, too few resources) plays the disabled sound and
    /// changes nothing. On success it pays, levels up, refreshes this screen and the hub's building
    /// sprite and resource display, then saves.
    /// </summary>
    void OnBuildButtonClick()
    {
      if (UIController.instance.IsMenuInputLocked(UIType.Temple))
      {
        AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
        return;
      }

      // Check if temple is max level
      if (BuildingDataManager.Instance.IsBuildingMaxLevel(BuildingTypeEnum.Temple))
      {
        AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
        return;
      }

      // Check if temple is enough for upgrade
      if (!BuildingDataManager.Instance.IsHaveEnoughResourceToBuild(BuildingTypeEnum.Temple))
      {
        AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
        return;
      }

      AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuSelect);

      // Start upgrade process
      BuildingDataManager.Instance.ReduceResourceForBuild(BuildingTypeEnum.Temple);
      BuildingDataManager.Instance.UpgradeBuilding(BuildingTypeEnum.Temple);

      // Redrawing after the level increase shows the next level's costs, or the maxed-out layout.
      UpdateDisplay(false);

      UIController.instance.UpdateBuildingSprite(BuildingTypeEnum.Temple);
      UIController.instance.UpdateBuildingResourceDisplay();

      // Save
      SaveController.Instance.Save();
    }

    public void OnClickIncreaseCorruption()
    {
      OnClickAdjustCorruption(_index, 1);
    }

    public void OnClickDecreaseCorruption()
    {
      OnClickAdjustCorruption(_index, -1);
    }

    /// <summary>
    /// Changes one corruption type's level by changeIndex. It is refused on the upgrade tab or
    /// while locked, and the row is selected first so mouse clicks move the highlight too.
    /// </summary>
    void OnClickAdjustCorruption(int index, int changeIndex)
    {
      if (UIController.instance.IsMenuInputLocked(UIType.Temple) || _tabIndex == 1)
      {
        AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
        return;
      }

      SelectButtonWithIndex(index);

      CorruptionDataScriptableObject corruptionData = ItemDataManager.Instance.GetCorruptionDetail((CorruptionTypeEnum)index);

      int currentLevel = ConstantData.CorruptionLevels[index];

      // Clamp between 0 and max level minus 1
      int optimizedLevel = (int)System.Math.Clamp(currentLevel + changeIndex, 0, corruptionData.GetMaxCorruptionLevel() - 1);

      // When optimize index is the same as current, which is 0 or max level
      if (optimizedLevel == currentLevel)
      {
        AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
        return;
      }

      ConstantData.CorruptionLevels[index] = optimizedLevel;
      // The total moves by changeIndex only after a real change, so with steps of 1 it stays equal
      // to the sum of the per-type levels.
      ConstantData.CorruptionTotalLevel += changeIndex;

      UpdateCorruptionDisplay(index);
      UpdateCorruptionBarDisplay();

      AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuSelect);
    }

    /// <summary>
    /// Locks input before hiding, so nothing reacts until the next menu unlocks it. A short delayed
    /// call then releases held axes through the InputMapper, and the current state is saved.
    /// </summary>
    public void TeardownDisplay()
    {
      UIController.instance.SetIsLockInput(true); // Lock input after transition

      rootObject.SetActive(false);

      LeanTween.delayedCall(.1f, () =>
      {
        InputMapper.Instance.ForceAxisUp();
      });

      // Save
      SaveController.Instance.Save();
    }
  }
}
