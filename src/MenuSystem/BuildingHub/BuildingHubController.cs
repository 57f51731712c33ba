/*
 * Runs the building hub menu, which shows a row of building buttons that each open that building's
 * menu, plus wood, iron and gold counters. Start connects each BuildingSelectable's click to
 * OnClickBuilding, adds the button to a navigation list in serialized order, and then hides the
 * root. ShowDisplay refreshes names, levels and sprites from BuildingDataManager and ConstantData.
 * It then either plays an intro tween or restores the saved selection, and input stays locked
 * until a delayed call releases it. Update passes input to BuildingHubInputHandler only while
 * UIController reports the hub as unlocked, and TeardownDisplay locks it again.
 */
using System.Collections.Generic;
using System.Linq;
using AudioSystem;
using InputSystem;
using TransitionSystem;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

namespace MenuSystem.BuildingHub
{
    public class BuildingHubController : MonoBehaviour, IMenuUI, IButtonOwner
    {
        [Header("Root Object")]
        [SerializeField]
        private GameObject rootObject;

        [Header("Buttons")]
        [SerializeField]
        private BuildingSelectable[] buildingButton;

        /// <summary>
        /// Selection order for keyboard and gamepad; position i matches buildingButton[i] because
        /// Start fills this list from empty in the same loop.
        /// </summary>
        private List<ISelectable> _navigatedButtons = new List<ISelectable>();

        private BuildingHubInputHandler _inputHandler;
        /// <summary>
        /// Position in _navigatedButtons of the selected button, starting at 0.
        /// </summary>
        private int _index;

        [Header("Text")]
        [SerializeField]
        private Text woodDisplay;

        [SerializeField]
        private Text ironDisplay;

        [SerializeField]
        private Text goldDisplay;

        [Header("Tween object")]
        [SerializeField]
        private GameObject moon;

        /// <summary>
        /// Set once in SetUpTweenData from the moon's scene position, before any tween moves it.
        /// </summary>
        private Vector2 _moonStartPosition;
        private Vector2 _moonEndPosition;

        private void Awake()
        {
            // The handler must be on the same GameObject; it is fetched in Awake so that Start can
            // pass this controller to it.
            _inputHandler = GetComponent<BuildingHubInputHandler>();
        }

        private void Start()
        {
            _inputHandler.Setup(this);

            for (int i = 0; i < buildingButton.Length; i++)
            {
                //Add building button function to onclick
                BuildingTypeEnum parameterBuilding = buildingButton[i].GetBuildingType();
                // Each lambda captures this iteration's parameterBuilding rather than i, so every
                // button opens its own building.
                buildingButton[i].GetComponent<Button>().onClick.AddListener(() => OnClickBuilding(parameterBuilding));

                //Add building button to list to navigate
                buildingButton[i].gameObject.SetActive(true);
                _navigatedButtons.Add(buildingButton[i].GetComponent<ISelectable>());

                _navigatedButtons[i].Setup(i, this);
            }

            SetUpTweenData();

            // The root starts hidden; only ShowDisplay makes the menu visible.
            rootObject.SetActive(false);
        }

        private void SetupBuildingDisplay()
        {
            BuildingDataManager buildingDataManager = BuildingDataManager.Instance;
            foreach (ISelectable building in _navigatedButtons)
            {
                // Every entry has a BuildingSelectable, because Start builds the list from
                // BuildingSelectable objects.
                BuildingTypeEnum thisBuildingType = building.GameObject().GetComponent<BuildingSelectable>().GetBuildingType();
                BuildingDetailScriptableObject buildingData = buildingDataManager.GetBuildingData(thisBuildingType);


                // The child layout is positional: the first Text holds the name and the second the
                // level line, and Images 0, 1 and 4 take the shadow, building and highlight
                // sprites.
                building.GameObject().GetComponentsInChildren<Text>()[0].text = buildingData.buildingName;
                // At max level, for example 3 of 3, the line reads "Level 3/3 – MAXED OUT"; below
                // max it reads like "Level 1/3".
                if (ConstantData.BuildingLevel[(int)thisBuildingType] == buildingData.BuildingResourceRequirementForEachLevel.Length)
                {
                    building.GameObject().GetComponentsInChildren<Text>()[1].text = $"Level {ConstantData.BuildingLevel[(int)thisBuildingType]}/{buildingData.BuildingResourceRequirementForEachLevel.Length} – MAXED OUT";
                }
                else
                {
                    building.GameObject().GetComponentsInChildren<Text>()[1].text = $"Level {ConstantData.BuildingLevel[(int)thisBuildingType]}/{buildingData.BuildingResourceRequirementForEachLevel.Length}";
                }

                // The current level picks the sprite set, so level 0 uses the first entry.
                building.GameObject().GetComponentsInChildren<Image>()[0].sprite = buildingData.buildingStateSprite[ConstantData.BuildingLevel[(int)thisBuildingType]].buildingShadowSprite;
                building.GameObject().GetComponentsInChildren<Image>()[1].sprite = buildingData.buildingStateSprite[ConstantData.BuildingLevel[(int)thisBuildingType]].buildingSprite;
                building.GameObject().GetComponentsInChildren<Image>()[4].sprite = buildingData.buildingStateSprite[ConstantData.BuildingLevel[(int)thisBuildingType]].buildingHighlightSprite;
            }
        }

        /// <summary>
        /// Returns the height that keeps the level's building sprite undistorted at the button's
        /// current width. For example, a 200-wide button with a 100 by 50 sprite gives a ratio of 2
        /// and a height of 100.
        /// </summary>
        private float GetTargetHeight(BuildingDetailScriptableObject targetData, BuildingTypeEnum targetBuilding, ISelectable building)
        {
            float spriteWidth = targetData.buildingStateSprite[ConstantData.BuildingLevel[(int)targetBuilding]].buildingSprite.rect.width;
            float spriteHeight = targetData.buildingStateSprite[ConstantData.BuildingLevel[(int)targetBuilding]].buildingSprite.rect.height;
            float spriteAspectRatio = spriteWidth / spriteHeight;

            float buildingWidth = building.GameObject().GetComponent<RectTransform>().sizeDelta.x;
            float buildingHeight = buildingWidth / spriteAspectRatio;

            return buildingHeight;
        }

        private void SetUpTweenData()
        {
            _moonEndPosition = moon.transform.position;
            // Only y changes, so the moon rises straight up from y = -700 to where it was placed
            // in the scene.
            _moonStartPosition = new Vector2(_moonEndPosition.x, -700);
        }

        public void ShowDisplay(bool isPlayStartAnimation)
        {
            //Setup data
            SetupBuildingDisplay();
            UpdateResourceDisplay();

            //Set active
            rootObject.SetActive(true);

            if (isPlayStartAnimation)
            {
                // The intro always starts with the first building selected.
                ResetIndex(0);

                //TransitionController
                TransitionController.Instance.StartFade(0f, 0f, 11f.ConvertFrameToSeconds(30), LeanTweenType.easeOutQuint);

                //moon
                moon.transform.position = _moonStartPosition;
                moon.GetComponent<Image>().color = Color.clear;
                // Durations are frame counts passed through ConvertFrameToSeconds. The moon moves
                // over 17 frames while fading in over 14 frames after a 3-frame delay, so both
                // finish together, and input unlocks at that same 17.
                LeanTween.move(moon, _moonEndPosition, 17f.ConvertFrameToSeconds(30f))
                    .setEase(LeanTweenType.easeOutQuint);
                LeanTween.color(moon.GetComponent<RectTransform>(), Color.white, 14f.ConvertFrameToSeconds(30))
                    .setEase(LeanTweenType.easeOutQuint)
                    .setDelay(3f.ConvertFrameToSeconds(30f));
                LeanTween.delayedCall(17f.ConvertFrameToSeconds(30f), () => {
                    UIController.instance.SetIsLockInput(false);
                });

                //building
                for (int i = 0; i < _navigatedButtons.Count; i++)
                {
                    // The third child of each button is expected to be its sign, carrying a
                    // CanvasGroup.
                    CanvasGroup buildingSignCanvasGroup = _navigatedButtons[i].GameObject().transform.GetChild(2).GetComponent<CanvasGroup>();

                    buildingSignCanvasGroup.alpha = 0;
                    Vector2 endPosition = buildingSignCanvasGroup.transform.position;
                    // Each sign starts transparent and half its button's height lower, then slides
                    // back to its scene position.
                    Vector2 startPosition = new Vector2(endPosition.x, endPosition.y - (_navigatedButtons[i].GameObject().GetComponent<RectTransform>().rect.height/2));
                    buildingSignCanvasGroup.gameObject.transform.position = startPosition;

                    // Signs are staggered by one frame per index: the sign at index 2 starts
                    // moving after 2 frames and starts fading after 5.
                    float moveDelay = i.ConvertFrameToSeconds(30);

                    LeanTween.move(buildingSignCanvasGroup.gameObject, endPosition, 13f.ConvertFrameToSeconds(30f))
                         .setEase(LeanTweenType.easeOutQuint)
                         .setDelay(moveDelay);

                    LeanTween.value(0f, 1f, 16f.ConvertFrameToSeconds(30))
                         .setEase(LeanTweenType.easeOutQuint)
                         .setOnUpdate((alpha) => {
                             buildingSignCanvasGroup.alpha = alpha;
                         })
                         .setDelay((i + 3).ConvertFrameToSeconds(30));
                }
            }
            else
            {
                // Without the intro, the selection comes from ConstantData.currentBuildingIndex
                // and input unlocks after a fixed 0.1 s.
                ResetIndex(ConstantData.currentBuildingIndex);
                LeanTween.delayedCall(0.1f, () => {
                    UIController.instance.SetIsLockInput(false);
                });
            }
        }

        public void UpdateResourceDisplay()
        {
            woodDisplay.text = ConstantData.ResourceAmountWood.ToString();
            ironDisplay.text = ConstantData.ResourceAmountIron.ToString();
            goldDisplay.text = ConstantData.ResourceAmountGold.ToString();
        }

        private void Update()
        {
            // While UIController has this menu locked, no input is read; this covers the intro
            // tween and the 0.1 s waits.
            if (UIController.instance.IsMenuInputLocked(UIType.BuildingHub))
            {
                return;
            }

            _inputHandler.HandleInput();
        }

        /// <summary>
        /// Unlike SelectButtonWithIndex, this changes the selection without lock checks or sound,
        /// and does not skip an unchanged index. Unselecting the old index first keeps only one
        /// button highlighted.
        /// </summary>
        private void ResetIndex(int index)
        {
            _navigatedButtons[_index].SetUnSelected();

            _index = index;

            _navigatedButtons[_index].SetSelected();
        }

        public void SelectButtonWithIndex(int index)
        {
            if (UIController.instance.IsMenuInputLocked(UIType.BuildingHub) || _index == index)
            {
                return;
            }

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuHover, null);
            _navigatedButtons[_index].SetUnSelected();

            _index = index;

            _navigatedButtons[_index].SetSelected();
        }

        public void OnHorizontal(int indexChange)
        {
            // Adding the count before the modulo keeps the result non-negative: with 5 buttons, 0
            // + (-1) + 5 = 4, which wraps to the last button.
            int newIndex = (_index + indexChange + _navigatedButtons.Count) % _navigatedButtons.Count;

            SelectButtonWithIndex(newIndex);
        }

        public void OnConfirmSelectedButton()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.BuildingHub))
            {
                return;
            }

            // Confirm goes through the button's onClick, so it reaches the same OnClickBuilding
            // listener that a mouse click does.
            _navigatedButtons[_index].GameObject().GetComponent<Button>().onClick.Invoke();
        }

        public void OnClickMainButton()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.BuildingHub))
            {
                return;
            }

            // Locking before the switch makes the lock checks in this menu ignore further presses
            // while menus change.
            UIController.instance.SetIsLockInput(true);
            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuExit, null);

            UIController.instance.CloseMenu();

            UIController.instance.ShowMenu(UIType.MainMenu, false);
        }

        private void OnClickBuilding(BuildingTypeEnum buildingType)
        {
            if (UIController.instance.IsMenuInputLocked(UIType.BuildingHub))
            {
                return;
            }

            UIController.instance.SetIsLockInput(true);

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuEnter, null);

            // The UIType member is found by the building type's name, so every BuildingTypeEnum
            // value needs a UIType member with the same name, or Enum.Parse throws.
            UIController.instance.ShowMenu((UIType)System.Enum.Parse(typeof(UIType), buildingType.ToString()), true);
        }

        /// <summary>
        /// Refreshes the label and sprites of only the button whose type matches, stopping at the
        /// first match; at max level the level line reads "Level MAX".
        /// </summary>
        public void UpdateBuildingSprite(BuildingTypeEnum buildingTypeEnum)
        {
            BuildingDataManager buildingDataManager = BuildingDataManager.Instance;
            foreach (ISelectable building in _navigatedButtons)
            {
                if (building.GameObject().GetComponent<BuildingSelectable>())
                {
                    if (building.GameObject().GetComponent<BuildingSelectable>().GetBuildingType() == buildingTypeEnum)
                    {
                        BuildingDetailScriptableObject buildingData = buildingDataManager.GetBuildingData(buildingTypeEnum);
                        float targetHeight = GetTargetHeight(buildingData, buildingTypeEnum, building);

                        building.GameObject().GetComponentsInChildren<Text>()[0].text = buildingData.buildingName;
                        if (ConstantData.BuildingLevel[(int)buildingTypeEnum] == buildingData.BuildingResourceRequirementForEachLevel.Length)
                        {
                            building.GameObject().GetComponentsInChildren<Text>()[1].text = $"Level MAX";
                        }
                        else
                        {
                            building.GameObject().GetComponentsInChildren<Text>()[1].text = $"Level {ConstantData.BuildingLevel[(int)buildingTypeEnum]}/{buildingData.BuildingResourceRequirementForEachLevel.Length}";
                        }

                        building.GameObject().GetComponentsInChildren<Image>()[0].sprite = buildingData.buildingStateSprite[ConstantData.BuildingLevel[(int)buildingTypeEnum]].buildingShadowSprite;
                        building.GameObject().GetComponentsInChildren<Image>()[1].sprite = buildingData.buildingStateSprite[ConstantData.BuildingLevel[(int)buildingTypeEnum]].buildingSprite;
                        building.GameObject().GetComponentsInChildren<Image>()[4].sprite = buildingData.buildingStateSprite[ConstantData.BuildingLevel[(int)buildingTypeEnum]].buildingHighlightSprite;

                        return;

                    }
                }
            }
        }

        public void TeardownDisplay()
        {
            UIController.instance.SetIsLockInput(true);
            rootObject.SetActive(false);

            LeanTween.delayedCall(0.1f, () => {
                InputMapper.Instance.ForceAxisUp();
            
            });
        }
    }
}
