/*
 * Runs the chest reward menu. Chests queue up through SetCurrentInteractChest, and ShowDisplay
 * locks input, resets the selection to the first button and builds the menu. If no pool entry
 * exists, building pays gold and closes at once; otherwise it shows the panel, rolls one reward
 * from owned or unowned items, pauses time and unlocks input after the start animation. Take
 * grants the reward and Discard does not; both play their clip, close when it ends and release the
 * front queued chest slightly earlier. TeardownDisplay restores the time scale and hides the
 * panel.
 */
using System.Collections;
using System.Collections.Generic;
using DataManagerSystem;
using ItemSystem;
using MenuSystem;
using PlayerSystem;
using Utilities;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace ChestSystem
{
    public class ChestOpenMenuController : MonoBehaviour, IMenuUI, IButtonOwner
    {
        [Header("Root Object")] 
        [SerializeField] private GameObject rootObject;
        
        [Header("Animator")] 
        [SerializeField] private Animator animator;
        [SerializeField] private AnimationClip startAnimationClip;
        [SerializeField] private AnimationClip takeAnimationClip;
        [SerializeField] private AnimationClip discardAnimationClip;
        
        [Header("Buttons")] 
        [SerializeField] private CustomizableButton[] chestOpenMenuButtonControllerList;
        [SerializeField] private Image itemIcon;
        [SerializeField] private Text itemName;
        [SerializeField] private Text itemDescription;

        /// <summary>
        /// The reward rolled by RandomItem, an index together with whether it names a bonus (Stat)
        /// or a skill; SetButtonData and OnTake both read this pair.
        /// </summary>
        private int _rewardItemIndex;
        private ItemSelectionTypeEnum _rewardItemType;
        
        private ChestOpenMenuInputHandler _inputHandler;
        /// <summary>
        /// Selected button, 0 for take and 1 for discard; OnHorizontal, OnConfirm and the click
        /// listeners in Start all rely on this two-button layout.
        /// </summary>
        private int _currentButtonIndex;
        
        /// <summary>
        /// One entry per chest interaction; the take, discard and empty-pool paths each dequeue
        /// one, and Dequeue throws if a close happens with nothing queued.
        /// </summary>
        private Queue<ChestDetector> _chestDetectorQueue = new Queue<ChestDetector>();
        
        private void Awake()
        {
            _inputHandler = GetComponent<ChestOpenMenuInputHandler>();
        }

        private void Start()
        {
            _inputHandler.Setup(this);
            // Each button gets its index and this owner; clicks select their button before acting,
            // so mouse and keyboard share the same selection state.
            for (int i = 0; i < chestOpenMenuButtonControllerList.Length; i++)
            {
                chestOpenMenuButtonControllerList[i].Setup(i,this);
            }
            chestOpenMenuButtonControllerList[0].GetComponent<Button>().onClick.AddListener(() =>
            {
                SelectButtonWithIndex(0);
                OnTake();
            });
            chestOpenMenuButtonControllerList[1].GetComponent<Button>().onClick.AddListener(() =>
            {
                SelectButtonWithIndex(1);
                OnDiscard();
            });
            
            // The panel starts hidden until SetupMenu shows it.
            rootObject.SetActive(false);
        }

        public void SetCurrentInteractChest(ChestDetector chest)
        {
            _chestDetectorQueue.Enqueue(chest);
        }

        public void ShowDisplay(bool isPlayStartAnimation)
        {
            // Input stays locked until the start animation's delayed call unlocks it in SetupMenu.
            UIController.instance.SetIsLockInput(true);
            AudioSystem.AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuSelect);
            ResetIndex();
            SetupMenu();
        }

        private void Update()
        {
            // Input is ignored while the UI controller reports this menu locked, such as during
            // open and close animations.
            if (UIController.instance.IsMenuInputLocked(UIType.ChestOpenMenu) == true) return;
            _inputHandler.HandleInput();
        }
        public void OnHorizontal()
        {
            // With two buttons this simply toggles between 0 and 1.
            if (_currentButtonIndex == 0)
            {
                SelectButtonWithIndex(1);
                return;
            }
            
            SelectButtonWithIndex(0);
        }
        
        public void OnConfirm()
        {
            switch (_currentButtonIndex)
            {
                case 0:
                    OnTake();
                    break;
                case 1:
                    OnDiscard();
                    break;
            }
        }
        
        private void ResetIndex()
        {
            // The previous selection is cleared first so its highlight does not linger.
            chestOpenMenuButtonControllerList[_currentButtonIndex].SetUnSelected();
            _currentButtonIndex = 0;
            chestOpenMenuButtonControllerList[_currentButtonIndex].SetSelected();
        }
        
        public void SelectButtonWithIndex(int index)
        {
            // Returns before the hover sound when locked or already on that index.
            if(UIController.instance.IsMenuInputLocked(UIType.ChestOpenMenu) == true) return;
            if (_currentButtonIndex == index) return;
            AudioSystem.AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuHover);
            chestOpenMenuButtonControllerList[_currentButtonIndex].SetUnSelected();
            _currentButtonIndex = index;
            chestOpenMenuButtonControllerList[_currentButtonIndex].SetSelected();
        }

        private void OnTake()
        {
            // Clicks still reach here while locked, so the disabled sound plays instead of acting.
            if(UIController.instance.IsMenuInputLocked(UIType.ChestOpenMenu) == true)
            {
                AudioSystem.AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }
            
            AudioSystem.AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuSelect);
            
            switch (_rewardItemType)
            {
                case ItemSelectionTypeEnum.Stat:
                    ItemDataManager.Instance.AddBonusToOwn(_rewardItemIndex);
                    break;
                case ItemSelectionTypeEnum.Skill:
                    ItemDataManager.Instance.AddSkillToOwn(_rewardItemIndex);
                    break;
            }
            
            // Input is locked again at once so a second confirm during the clip is refused.
            animator.Play(takeAnimationClip.name, 0, 0);
            UIController.instance.SetIsLockInput(true);
            // setIgnoreTimeScale is required because SetupMenu set Time.timeScale to 0, and a
            // scaled delay would not advance while the menu is open. The health bar is refreshed
            // from current over max health after the reward was added.
            LeanTween.delayedCall(takeAnimationClip.length, () =>
            {
                UIController.instance.UpdateHealthBar(PlayerDataManager.Instance.GetCurrentHealth() /
                                                      PlayerDataManager.Instance.GetCurrentMaxHealth());
                UIController.instance.CloseMenu();
            }).setIgnoreTimeScale(true);
            // The chest is released a short offset before the close callback; a null or destroyed
            // chest is skipped.
            LeanTween.delayedCall(takeAnimationClip.length - LeanTweenHelper.ConvertFrameToSeconds(10,30), () =>
            {
                ChestDetector chest = _chestDetectorQueue.Dequeue();
                if (chest != null) chest.OnFinishInteract();
            }).setIgnoreTimeScale(true);
        }
        
        /// <summary>
        /// Same timing as OnTake but grants nothing; the Back input calls it directly.
        /// </summary>
        public void OnDiscard()
        {
            if(UIController.instance.IsMenuInputLocked(UIType.ChestOpenMenu) == true)
            {
                AudioSystem.AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }
            AudioSystem.AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuSelect);
            animator.Play(discardAnimationClip.name, 0, 0);
            UIController.instance.SetIsLockInput(true);
            LeanTween.delayedCall(discardAnimationClip.length, () =>
            {
                UIController.instance.CloseMenu();
            }).setIgnoreTimeScale(true);

            LeanTween.delayedCall(discardAnimationClip.length - LeanTweenHelper.ConvertFrameToSeconds(10,30), () =>
            {
                ChestDetector chest = _chestDetectorQueue.Dequeue();
                if (chest != null) chest.OnFinishInteract();
            }).setIgnoreTimeScale(true);
        }
        
        private void SetupMenu()
        {
            // Refills the bonus pool first, then sums the bonus and skill pool sizes to see
            // whether any reward exists.
            ItemDataManager.Instance.SetupBonusPool(true);
            
            int totalBonusPoolCount = ItemDataManager.Instance.GetBonusPoolCount();
            int totalSkillPoolCount = ItemDataManager.Instance.GetSkillPoolCount();
            
            int totalPoolCount = totalBonusPoolCount + totalSkillPoolCount;

            // With nothing to offer, the chest pays 50 in-game gold and is released at once,
            // without showing the panel or pausing time.
            if (totalPoolCount <= 0)
            {
                ConstantData.ResourceInGameGold += 50;
                UIController.instance.UpdateResource();
                UIController.instance.CloseMenu();
                ChestDetector chest = _chestDetectorQueue.Dequeue();
                if (chest != null) chest.OnFinishInteract();
                return;
            }
            
            rootObject.SetActive(true);
            animator.Play(startAnimationClip.name, 0, 0);
            
            RandomItem();
            
            // The pause set here is undone in TeardownDisplay.
            Time.timeScale = 0;
            LeanTween.delayedCall(startAnimationClip.length, () =>
            {
                UIController.instance.SetIsLockInput(false);
            }).setIgnoreTimeScale(true);
            rootObject.SetActive(true);
        }

        private void RandomItem()
        {
            //own
            int ownBonusPoolCount = ItemDataManager.Instance.GetOwnBonusPoolCount();
            int ownSkillPoolCount = ItemDataManager.Instance.GetOwnSkillPoolCount();
            int totalOwnPoolCount = ownBonusPoolCount + ownSkillPoolCount;
            
            //unown
            int unownBonusPoolCount = ItemDataManager.Instance.GetUnownBonusPoolCount();
            int unownSkillPoolCount = ItemDataManager.Instance.GetUnownSkillPoolCount();
            int totalUnownPoolCount = unownBonusPoolCount + unownSkillPoolCount;

            // Chooses the owned or unowned side first, then draws one index over that side's bonus
            // and skill pools combined, bonuses first.
            bool isUsingOwned  = RandomGuarantee(totalOwnPoolCount, totalUnownPoolCount);
            
            List<int> randomOwnIndexList = new List<int>();
            List<int> randomUnownIndexList = new List<int>();

            if (isUsingOwned == true)
            {
                randomOwnIndexList = RandomHelper.GetWeightedRandomIntList(0, totalOwnPoolCount, 1, ownBonusPoolCount, true);
            }
            else
            {
                randomUnownIndexList = RandomHelper.GetWeightedRandomIntList(0, totalUnownPoolCount, 1, unownBonusPoolCount);
            }

            if (isUsingOwned == true)
            {
                SetButtonDataOwnItem(randomOwnIndexList, ownBonusPoolCount);
            }
            else
            {
                SetButtonDataUnownItem(randomUnownIndexList, unownBonusPoolCount);
            }
            
            SetButtonData();
        }
        
        /// <summary>
        /// Combined indices below ownBonusPoolCount are bonuses; the rest become skill indices
        /// after subtracting that count. E.g. with 3 owned bonuses and 2 owned skills, index 4
        /// becomes skill index 1. CompareBonusIndex or CompareSkillIndex then gives the stored
        /// reward index.
        /// </summary>
        private void SetButtonDataOwnItem(List<int> randomOwnIndexList, int ownBonusPoolCount)
        {
            int randomOwnIndex = randomOwnIndexList[0];

            if (randomOwnIndex < ownBonusPoolCount)
            {
                randomOwnIndex = ItemDataManager.Instance.CompareBonusIndex(true, randomOwnIndex);
                _rewardItemType = ItemSelectionTypeEnum.Stat;
                _rewardItemIndex = randomOwnIndex;
                return;
            }
            else
            {
                randomOwnIndex -= ownBonusPoolCount;
                randomOwnIndex = ItemDataManager.Instance.CompareSkillIndex(true, randomOwnIndex);
                _rewardItemType = ItemSelectionTypeEnum.Skill;
                _rewardItemIndex = randomOwnIndex;
            }
        }

        /// <summary>
        /// Same split as SetButtonDataOwnItem, applied to the unowned pools.
        /// </summary>
        private void SetButtonDataUnownItem(List<int> randomUnownIndexList, int unownBonusPoolCount)
        {
            int randomUnownIndex = randomUnownIndexList[0];

            if (randomUnownIndex < unownBonusPoolCount)
            {
                randomUnownIndex = ItemDataManager.Instance.CompareBonusIndex(false, randomUnownIndex);
                _rewardItemType = ItemSelectionTypeEnum.Stat;
                _rewardItemIndex = randomUnownIndex;
            }
            else
            {
                randomUnownIndex -= unownBonusPoolCount;
                randomUnownIndex = ItemDataManager.Instance.CompareSkillIndex(false, randomUnownIndex);
                _rewardItemType = ItemSelectionTypeEnum.Skill;
                _rewardItemIndex = randomUnownIndex;
            }
        }

        private void SetButtonData()
        {
            switch (_rewardItemType)
            {
                case ItemSelectionTypeEnum.Stat:
                    BonusDetailScriptableObject bonusDetail = ItemDataManager.Instance.GetBonusDetail(_rewardItemIndex);
                    itemIcon.sprite = bonusDetail.bonusIconSprite;
                    // Name and description come from the entry one past the owned level of that
                    // bonus type, so owning level 0 shows entry 1.
                    itemName.text = bonusDetail.bonusStructList[ConstantData.OwnBonusLevels[(int)bonusDetail.bonusType] + 1].name;
                    itemDescription.text = bonusDetail.bonusStructList[ConstantData.OwnBonusLevels[(int)bonusDetail.bonusType] + 1].description;
                    break;
                case ItemSelectionTypeEnum.Skill:
                    SkillSystem.SkillAttribute skillAttribute = ItemDataManager.Instance.GetSkillAttributeFromPool(_rewardItemIndex);
                    SkillSystem.SkillDetailSciptableObject skillDetail = ItemDataManager.Instance.GetSkillDetailFromPool(_rewardItemIndex);
                    itemIcon.sprite = skillDetail.itemIcon;
                    itemName.text = skillAttribute.DetailAttribute.Name;
                    itemDescription.text = skillAttribute.DetailAttribute.description;
                    break;
            }
        }
        
        /// <summary>
        /// Random.Range(0, 100) yields 0 to 99, and a roll at or under the first
        /// RandomOwnItemChance entry is a hit. A hit uses owned items if any exist and unowned
        /// otherwise; a miss uses unowned items unless none exist.
        /// </summary>
        private bool RandomGuarantee(int ownPoolCount, int unownPoolCount)
        {
            bool isUsingOwned = false;

            if (Random.Range(0, 100) <= Globals.RandomOwnItemChance[0])
            {
                isUsingOwned = ownPoolCount > 0 ? true : false;
            }
            else
            {
                isUsingOwned = unownPoolCount > 0 ? false : true;
            }

            return isUsingOwned;
        }

        /// <summary>
        /// Locks input, releases held axes and restores time, then hides the panel and notifies the
        /// UI controller after 0.1 unscaled seconds.
        /// </summary>
        public void TeardownDisplay()
        {
            UIController.instance.SetIsLockInput(true);
            InputSystem.InputMapper.Instance.ForceAxisUp();
            Time.timeScale = 1;
            LeanTween.delayedCall(0.1f, () =>
            {
                rootObject.SetActive(false);
                UIController.instance.OnMenuClosed();
            }).setIgnoreTimeScale(true);
        }

        /// <summary>
        /// Drops pending chests without calling OnFinishInteract on them.
        /// </summary>
        public void ClearQueue()
        {
            _chestDetectorQueue.Clear();
        }
    }
}
