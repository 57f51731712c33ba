/*
 * Shows one upgrade track in the town hall. SetAppearance builds one node per bonus listed in the
 * upgrade's data and spaces the nodes to fill the layout width. UpdateAppearanceOnShow sets the
 * nodes and the two progress lines to the saved level without animation. UpdateAppearanceState
 * animates a single step up or down, after the level in ConstantData.PermanentBonusLevels has
 * already changed. The first line covers the stretch up to the first node, and the total line
 * spans from the first node to the last. While selected, a highlight pulses in a loop that is
 * cancelled on deselection.
 */
using System.Collections.Generic;
using DataManagerSystem;
using ItemSystem;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utilities;

namespace MenuSystem.BuildingHub.TownHall
{
    public class ProgressionDisplayController : MonoBehaviour, ISelectable, IPointerEnterHandler, IPointerClickHandler
    {
        [Header("Root object")] [SerializeField]
        private HorizontalLayoutGroup nodeLayoutGroup;

        [Header("Prefab")] [SerializeField] 
        private GameObject upgradeProgressionNode;
        [Header("Appearance")]
        [SerializeField] private Image upgradeIcon;
        [SerializeField] private Image firstProgressionLine;
        [SerializeField] private Image totalProgressionLine;
        [SerializeField] private GameObject selectedObject;
        
        private int _index;
        private IButtonOwner _buttonOwner;
        private UpgradeTypeEnum _upgradeTypeEnum;
        private int _progressionLineTweenId;
        private int _selectionAlphaLoopTweenId;

        /// <summary>
        /// SetAppearance appends to this list, so its indices match bonusStructList only if
        /// SetAppearance runs once.
        /// </summary>
        private List<ProgressionNodeController> _nodes = new List<ProgressionNodeController>();

        public GameObject GameObject()
        {
            return gameObject;
        }

        public UpgradeTypeEnum GetUpgradeType()
        {
            return _upgradeTypeEnum;
        }

        public void Setup(int index, IButtonOwner buttonOwner)
        {
            _index = index;
            _buttonOwner = buttonOwner;
        }

        public void SetAppearance(UpgradeTypeEnum upgradeTypeEnum)
        {
            _upgradeTypeEnum = upgradeTypeEnum;
            PermanentBonusDetailScriptableObject data = ItemDataManager.Instance.GetPermanentBonusDetail(upgradeTypeEnum);
            int totalBonusCount = data.bonusStructList.Length;
            upgradeIcon.sprite = data.bonusIconSprite;

            for (int i = 0; i < totalBonusCount; i++)
            {
                var node = Instantiate(upgradeProgressionNode, nodeLayoutGroup.transform)
                    .GetComponent<ProgressionNodeController>();
                node.SetValue("+ " + data.bonusStructList[i].description);
                _nodes.Add(node);
            }
            
            // The gap is the layout width minus the combined node widths, divided by the number of
            // gaps. For example, a 600-wide layout with four 100-wide nodes gives (600 − 400) / 3
            // ≈ 66.7.
            float indicatorTotalWidth = upgradeProgressionNode.GetComponent<RectTransform>().rect.width * totalBonusCount;
            float spaceBetween = (nodeLayoutGroup.GetComponent<RectTransform>().rect.width - indicatorTotalWidth) / (totalBonusCount - 1);
            nodeLayoutGroup.spacing = spaceBetween;
        }

        public void UpdateAppearanceOnShow()
        {
            PermanentBonusDetailScriptableObject data = ItemDataManager.Instance.GetPermanentBonusDetail(_upgradeTypeEnum);
            int currentBonusLevel = ConstantData.PermanentBonusLevels[(int)_upgradeTypeEnum];
            int totalBonusCount =  data.bonusStructList.Length;
            
            // Node i is locked while this building level is below i + 1. For example, building
            // level 2 locks every node from index 2 upward.
            int currentGuestLevel = ConstantData.BuildingLevel[0];
            
            firstProgressionLine.fillAmount = currentBonusLevel >= 1 ? 1 : 0;
            // For example, with 5 bonuses at level 3, the total line fills to 2/4 = 0.5 and nodes
            // 0–2 are active. At level 0 the value is negative, and Image clamps the fill amount
            // to 0.
            totalProgressionLine.fillAmount = ((float)currentBonusLevel - 1) / ((float)totalBonusCount - 1);

            for (int i = 0; i < totalBonusCount; i++)
            {
                _nodes[i].SetLocked(currentGuestLevel < i + 1);
                _nodes[i].SetActive(currentBonusLevel >= i + 1);
            }
        }

        public void UpdateAppearanceState(bool isUpgrade)
        {
            PermanentBonusDetailScriptableObject data = ItemDataManager.Instance.GetPermanentBonusDetail(_upgradeTypeEnum);
            int currentBonusLevel = ConstantData.PermanentBonusLevels[(int)_upgradeTypeEnum];
            int totalBonusCount = data.bonusStructList.Length;

            // Cancels any running line tween so that two tweens never write the fill at the same
            // time during quick repeated changes.
            LeanTweenHelper.CheckAndCancelLeanTween(_progressionLineTweenId);

            if (isUpgrade)
            {
                // The level is already raised here, so going up to level L animates node L − 1 on.
                _nodes[currentBonusLevel - 1].TweenActive(true);
                
                // The first level only tweens the first line from 0 to 1 over 3 frames, while the
                // total line stays at 0.
                if (currentBonusLevel == 1)
                {
                    totalProgressionLine.fillAmount = 0;
                    firstProgressionLine.fillAmount = 0;
                   
                    _progressionLineTweenId = LeanTween
                        .value(totalProgressionLine.gameObject, 0, 1, 
                            LeanTweenHelper.ConvertFrameToSeconds(3, 30))
                        .setOnUpdate((float fill) =>
                        {
                            firstProgressionLine.fillAmount = fill;
                        }).id;
                    return;
                }
                             
                            
                // For example, with 5 bonuses and a new level of 3, the total line animates from
                // 0.25 to 0.5.
                float startFillTarget = (float)(currentBonusLevel - 2) / (totalBonusCount - 1);
                float endFillTarget = (float)(currentBonusLevel - 1) / (totalBonusCount - 1);
                    
                totalProgressionLine.fillAmount = startFillTarget;
                firstProgressionLine.fillAmount = 1;

                _progressionLineTweenId = LeanTween
                    .value(totalProgressionLine.gameObject, startFillTarget, endFillTarget, 
                        LeanTweenHelper.ConvertFrameToSeconds(3, 30))
                    .setOnUpdate((float fill) =>
                    {
                        totalProgressionLine.fillAmount = fill;
                    }).id;
                return;
            }

            // The level is already lowered here, so dropping from 3 to 2 animates node 2 off.
            _nodes[currentBonusLevel].TweenActive(false);
                    
            // Returning to zero empties the first line from 1 to 0, with the total line held at 0.
            if (currentBonusLevel == 0)
            {
                totalProgressionLine.fillAmount = 0;
                firstProgressionLine.fillAmount = 0;
               
                _progressionLineTweenId = LeanTween
                    .value(totalProgressionLine.gameObject, 1, 0, 
                        LeanTweenHelper.ConvertFrameToSeconds(3, 30))
                    .setOnUpdate((float fill) =>
                    {
                        firstProgressionLine.fillAmount = fill;
                    }).id;
                return;
            }
                                            
            // For example, with 5 bonuses and a new level of 2, the total line animates from 0.5
            // to 0.25. At level 1 it ends at 0 while the first line stays full.
            float startFill = (float)(currentBonusLevel) / (totalBonusCount - 1);
            float endFill = (float)(currentBonusLevel - 1) / (totalBonusCount - 1);
                                
            totalProgressionLine.fillAmount = startFill;
            firstProgressionLine.fillAmount = 1;

            _progressionLineTweenId = LeanTween
                .value(totalProgressionLine.gameObject, startFill, endFill, 
                    LeanTweenHelper.ConvertFrameToSeconds(3, 30))
                .setOnUpdate((float fill) =>
                {
                    totalProgressionLine.fillAmount = fill;
                }).id;
        }
        
        public void SetSelected()
        {
            // Resetting to opaque white is needed because cancelling the previous pulse can leave
            // the alpha partway through its fade. Each new pulse then starts from alpha 1 and goes
            // down to 0.35 over 27 frames.
            selectedObject.GetComponent<Image>().color = Color.white;
            _selectionAlphaLoopTweenId = LeanTween.alpha(selectedObject.GetComponent<RectTransform>(),
                    0.35f, LeanTweenHelper.ConvertFrameToSeconds(27, 30))
                .setLoopPingPong().id;
            
            selectedObject.SetActive(true);
        }
				
        public void SetUnSelected()
        {
            // Cancels the pulse by its stored id before hiding the highlight.
            LeanTweenHelper.CheckAndCancelLeanTween(_selectionAlphaLoopTweenId);
            selectedObject.SetActive(false);
        }
						
        public void OnPointerEnter(PointerEventData eventData)
        {
            _buttonOwner.SelectButtonWithIndex(_index);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            _buttonOwner.SelectButtonWithIndex(_index);
        }
    }
}
