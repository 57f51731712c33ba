using System.Collections.Generic;
using AudioSystem;
using DataManagerSystem;
using MenuSystem;
using MenuSystem.ItemSelectionMenu;
using PlayerSystem;
using SkillSystem;
using UnityEngine;
using UnityEngine.UI;
using Utilities;
using Random = UnityEngine.Random;

namespace ItemSystem
{
    /// <summary>
    /// Level-up pick: deals one card per button from the bonus and skill pools, lets the player take
    /// one or spend a reroll, and pauses gameplay while open. Picking a skill's ultimate path
    /// switches to the skill detail state, where one of its two paths is chosen. In the item list
    /// the card indices come first and the reroll button takes the index after the last button.
    /// </summary>
    public class ItemSelectionController : MonoBehaviour, IMenuUI, IButtonOwner
    {
        [Header("Root Object")]
        [SerializeField] private GameObject rootObject;
        [SerializeField] private CanvasGroup canvasGroup;

        [Header("Item List")]
        [SerializeField] private GameObject itemListPanel;
        [SerializeField] private ItemSelectionButton[] itemSelectionButtons;
        [SerializeField] private CustomizableButton rerollButton;
        [SerializeField] private Text rerollCountText;

        [Header("Sync Detail")]
        [SerializeField] private GameObject syncDetailRoot;
        [SerializeField] private ItemSelectionSyncDetailController[] syncDetailControllers;

        [Header("Skill Detail")]
        [SerializeField] private GameObject skillDetailPanel;
        [SerializeField] private ItemSelectionPathController[] pathControllers;

        private ItemSelectionInputHandler _inputHandler;

        private List<ItemSelectionChoiceData> _choices = new List<ItemSelectionChoiceData>();
        private ItemSelectionStateEnum _state = ItemSelectionStateEnum.ItemList;
        private int _index;
        /// <summary>
        /// The card to go back to when leaving the reroll button sideways.
        /// </summary>
        private int _lastCardIndex;
        private int _teardownLeanTweenId;

        private void Awake()
        {
            _inputHandler = GetComponent<ItemSelectionInputHandler>();
        }

        private void Start()
        {
            _inputHandler.Setup(this);

            for (int i = 0; i < itemSelectionButtons.Length; i++)
            {
                itemSelectionButtons[i].Setup(i, this);

                // Clicks first move the highlight, so sound and selection match keyboard confirm.
                int targetIndex = i;
                itemSelectionButtons[i].GetComponent<Button>().onClick.AddListener(() =>
                {
                    SelectButtonWithIndex(targetIndex);
                    OnClickChoice(targetIndex);
                });
            }

            rerollButton.Setup(GetRerollIndex(), this);
            rerollButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                SelectButtonWithIndex(GetRerollIndex());
                OnClickReroll();
            });

            for (int i = 0; i < pathControllers.Length; i++)
            {
                pathControllers[i].Setup(i, this);

                int targetIndex = i;
                pathControllers[i].GetComponent<Button>().onClick.AddListener(() =>
                {
                    SelectButtonWithIndex(targetIndex);
                    OnClickPath(targetIndex);
                });
            }

            rootObject.SetActive(false);
        }

        /// <summary>
        /// Builds the pool and deals the cards; with both pools empty there is nothing to pick and
        /// the menu closes at once.
        /// </summary>
        public void ShowDisplay(bool isPlayStartAnimation)
        {
            LeanTweenHelper.CheckAndCancelLeanTween(_teardownLeanTweenId);
            UIController.instance.SetIsLockInput(true);
            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuSelect);

            ItemDataManager.Instance.SetupBonusPool(false);

            if (ItemDataManager.Instance.GetBonusPoolCount() + ItemDataManager.Instance.GetSkillPoolCount() <= 0)
            {
                UIController.instance.CloseMenu();
                return;
            }

            rootObject.SetActive(true);
            SetState(ItemSelectionStateEnum.ItemList);

            RandomItem();
            ResetIndex();
            UpdateRerollDisplay();

            // Pauses gameplay while the pick is up; every tween here ignores time scale so it
            // still runs at scale 0. TeardownDisplay restores scale 1.
            Time.timeScale = 0;

            if (!isPlayStartAnimation)
            {
                canvasGroup.alpha = 1;
                LeanTween.delayedCall(0.1f, () => { UIController.instance.SetIsLockInput(false); }).setIgnoreTimeScale(true);
                return;
            }

            canvasGroup.alpha = 0;
            LeanTween.value(gameObject, 0, 1, LeanTweenHelper.ConvertFrameToSeconds(8, 30))
                .setOnUpdate((float alpha) => { canvasGroup.alpha = alpha; })
                .setEase(LeanTweenType.easeOutExpo)
                .setIgnoreTimeScale(true)
                .setOnComplete(() =>
                {
                    // Input unlocks only after the fade, so a held confirm cannot pick a card
                    // before it is shown.
                    UIController.instance.SetIsLockInput(false);
                });
        }

        private void Update()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.ItemSelection))
            {
                return;
            }

            _inputHandler.HandleInput();
        }

        /// <summary>
        /// Deals up to one card per button. Like a chest, each card first chooses between owned
        /// and unowned items with its own RandomOwnItemChance entry and falls back to the other
        /// group when the chosen one has run out; within a group the order is the weighted draw,
        /// so no card repeats.
        /// </summary>
        private void RandomItem()
        {
            var manager = ItemDataManager.Instance;

            int ownBonusPoolCount = manager.GetOwnBonusPoolCount();
            int totalOwnPoolCount = ownBonusPoolCount + manager.GetOwnSkillPoolCount();
            int unownBonusPoolCount = manager.GetUnownBonusPoolCount();
            int totalUnownPoolCount = unownBonusPoolCount + manager.GetUnownSkillPoolCount();

            // Indices below the bonus count are bonuses, the rest skills, as in the chest.
            List<int> ownIndexList = RandomHelper.GetWeightedRandomIntList(0, totalOwnPoolCount, totalOwnPoolCount, ownBonusPoolCount, true);
            List<int> unownIndexList = RandomHelper.GetWeightedRandomIntList(0, totalUnownPoolCount, totalUnownPoolCount, unownBonusPoolCount, false);

            _choices.Clear();
            int choiceCount = Mathf.Min(itemSelectionButtons.Length, totalOwnPoolCount + totalUnownPoolCount);

            for (int i = 0; i < choiceCount; i++)
            {
                bool isUsingOwned = RandomGuarantee(ownIndexList.Count, unownIndexList.Count, i);
                List<int> sourceList = isUsingOwned ? ownIndexList : unownIndexList;
                int randomIndex = sourceList[0];
                sourceList.RemoveAt(0);

                var choice = new ItemSelectionChoiceData { button = itemSelectionButtons[i] };
                int bonusPoolCount = isUsingOwned ? ownBonusPoolCount : unownBonusPoolCount;

                if (randomIndex < bonusPoolCount)
                {
                    choice.itemType = ItemSelectionTypeEnum.Stat;
                    choice.itemIndex = manager.CompareBonusIndex(isUsingOwned, randomIndex);
                }
                else
                {
                    choice.itemType = ItemSelectionTypeEnum.Skill;
                    choice.itemIndex = manager.CompareSkillIndex(isUsingOwned, randomIndex - bonusPoolCount);
                    choice.isTier3 = manager.GetSkillTier((int)manager.GetSkillDetailFromPool(choice.itemIndex).SkillTypeEnum) >= 3;
                }

                _choices.Add(choice);
            }

            SetButtonData();
        }

        /// <summary>
        /// The chest's owned-versus-unowned roll, with the chance taken per card; the last entry
        /// of RandomOwnItemChance covers any further cards.
        /// </summary>
        private bool RandomGuarantee(int ownPoolCount, int unownPoolCount, int choiceIndex)
        {
            int chance = Globals.RandomOwnItemChance[Mathf.Min(choiceIndex, Globals.RandomOwnItemChance.Length - 1)];

            if (Random.Range(0, 100) <= chance)
            {
                return ownPoolCount > 0;
            }

            return unownPoolCount <= 0;
        }

        private void SetButtonData()
        {
            var manager = ItemDataManager.Instance;

            for (int i = 0; i < itemSelectionButtons.Length; i++)
            {
                // Buttons without a card are hidden, so they can be neither selected nor clicked.
                itemSelectionButtons[i].gameObject.SetActive(i < _choices.Count);
            }

            foreach (ItemSelectionChoiceData choice in _choices)
            {
                switch (choice.itemType)
                {
                    case ItemSelectionTypeEnum.Stat:
                        BonusDetailScriptableObject bonusDetail = manager.GetBonusDetail(choice.itemIndex);
                        // Shows the next level of this bonus, since taking it raises the level by
                        // one.
                        int nextBonusLevel = ConstantData.OwnBonusLevels[(int)bonusDetail.bonusType] + 1;
                        choice.button.SetButtonAppearance(1, bonusDetail.bonusStructList[nextBonusLevel].name, nextBonusLevel,
                            bonusDetail.bonusStructList[nextBonusLevel].description, bonusDetail.bonusIconSprite, new List<Sprite>(), true);
                        break;
                    case ItemSelectionTypeEnum.Skill:
                        SkillAttribute skillAttribute = manager.GetSkillAttributeFromPool(choice.itemIndex);
                        SkillDetailSciptableObject skillDetail = manager.GetSkillDetailFromPool(choice.itemIndex);
                        int skillIndex = (int)skillDetail.SkillTypeEnum;

                        // The icons are the owned skills this one combines with, at most the three
                        // the button holds.
                        List<Sprite> syncableIcons = new List<Sprite>();
                        foreach (SkillTypeEnum syncableSkill in manager.GetAllSyncableSkill(skillIndex))
                        {
                            if (ConstantData.OwnSkillLevels[(int)syncableSkill] != 0 && syncableIcons.Count < 3)
                            {
                                syncableIcons.Add(manager.GetSkillDetail((int)syncableSkill).itemIcon);
                            }
                        }

                        choice.button.SetButtonAppearance(manager.GetSkillTier(skillIndex), skillAttribute.DetailAttribute.Name,
                            manager.ConvertLevelEnumToInt(skillAttribute.DetailAttribute.SkillLevel, manager.IsWeapon(skillIndex)),
                            skillAttribute.DetailAttribute.description, skillDetail.itemIcon, syncableIcons, true);
                        break;
                }

                choice.button.SetAlpha(1);

                // Tier 3 cards keep their glow on.
                if (choice.isTier3)
                {
                    choice.button.EnableGlow();
                }
                else
                {
                    choice.button.DisableGlow();
                }
            }
        }

        private void UpdateRerollDisplay()
        {
            rerollCountText.text = ConstantData.RerollCount.ToString();
        }

        /// <summary>
        /// Shows, for a selected skill card, each skill it combines into: the partner skill and the
        /// result. Hidden for stat cards and the reroll button.
        /// </summary>
        private void UpdateSyncDetailDisplay()
        {
            if (_index >= _choices.Count || _choices[_index].itemType != ItemSelectionTypeEnum.Skill)
            {
                syncDetailRoot.SetActive(false);
                return;
            }

            var manager = ItemDataManager.Instance;
            SkillTypeEnum skillType = manager.GetSkillDetailFromPool(_choices[_index].itemIndex).SkillTypeEnum;
            List<SkillTypeEnum> resultSkills = manager.GetAllSyncResultSkill((int)skillType);

            syncDetailRoot.SetActive(resultSkills.Count > 0);

            for (int i = 0; i < syncDetailControllers.Length; i++)
            {
                syncDetailControllers[i].gameObject.SetActive(i < resultSkills.Count);
                if (i >= resultSkills.Count)
                {
                    continue;
                }

                SkillDetailSciptableObject resultDetail = manager.GetSkillDetail((int)resultSkills[i]);

                // The partner is the result's other requirement.
                SkillTypeEnum partnerSkill = skillType;
                foreach (SkillTypeEnum requiredSkill in resultDetail.SkillUnlockRequireList)
                {
                    if (requiredSkill != skillType)
                    {
                        partnerSkill = requiredSkill;
                        break;
                    }
                }

                syncDetailControllers[i].SetSyncDetail(manager.GetSkillDetail((int)partnerSkill).itemIcon, resultDetail.itemIcon);
            }
        }

        private void SetState(ItemSelectionStateEnum state)
        {
            _state = state;
            itemListPanel.SetActive(_state == ItemSelectionStateEnum.ItemList);
            skillDetailPanel.SetActive(_state == ItemSelectionStateEnum.SkillDetail);
        }

        private int GetRerollIndex()
        {
            return itemSelectionButtons.Length;
        }

        private ISelectable GetSelectable(int index)
        {
            if (_state == ItemSelectionStateEnum.SkillDetail)
            {
                return pathControllers[index];
            }

            return index == GetRerollIndex() ? (ISelectable)rerollButton : itemSelectionButtons[index];
        }

        /// <summary>
        /// Every dealing starts on the first card or path, with the rest unselected.
        /// </summary>
        private void ResetIndex()
        {
            if (_state == ItemSelectionStateEnum.ItemList)
            {
                foreach (ItemSelectionChoiceData choice in _choices)
                {
                    choice.button.SetUnSelected();
                }

                rerollButton.SetUnSelected();
            }
            else
            {
                foreach (ItemSelectionPathController pathController in pathControllers)
                {
                    pathController.SetUnSelected();
                }
            }

            _index = 0;
            _lastCardIndex = 0;
            GetSelectable(_index).SetSelected();
            UpdateSyncDetailDisplay();
        }

        public void SelectButtonWithIndex(int index)
        {
            // Re-selecting the current entry is ignored, so hovering it does not replay the sound.
            if (UIController.instance.IsMenuInputLocked(UIType.ItemSelection) || _index == index)
            {
                return;
            }

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuHover);

            GetSelectable(_index).SetUnSelected();
            _index = index;
            GetSelectable(_index).SetSelected();

            if (_state == ItemSelectionStateEnum.ItemList && _index != GetRerollIndex())
            {
                _lastCardIndex = _index;
            }

            UpdateSyncDetailDisplay();
        }

        /// <summary>
        /// Moves through the cards, or through the paths in the skill detail state; wraps both
        /// ways. On the reroll button it does nothing.
        /// </summary>
        public void OnVertical(int indexChange)
        {
            if (_state == ItemSelectionStateEnum.SkillDetail)
            {
                SelectButtonWithIndex((_index + indexChange + pathControllers.Length) % pathControllers.Length);
                return;
            }

            if (_index == GetRerollIndex())
            {
                return;
            }

            SelectButtonWithIndex((_index + indexChange + _choices.Count) % _choices.Count);
        }

        /// <summary>
        /// In the item list, either direction moves between the cards and the reroll button; in
        /// the skill detail state it moves through the paths.
        /// </summary>
        public void OnHorizontal(int indexChange)
        {
            if (_state == ItemSelectionStateEnum.SkillDetail)
            {
                SelectButtonWithIndex((_index + indexChange + pathControllers.Length) % pathControllers.Length);
                return;
            }

            SelectButtonWithIndex(_index == GetRerollIndex() ? _lastCardIndex : GetRerollIndex());
        }

        public void OnConfirmSelectedButton()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.ItemSelection))
            {
                return;
            }

            // Runs the same listener as a click, so both paths share the checks.
            GetSelectable(_index).GameObject().GetComponent<Button>().onClick.Invoke();
        }

        /// <summary>
        /// Takes the card's item, except for a skill's ultimate path, which opens the choice
        /// between its two paths instead.
        /// </summary>
        private void OnClickChoice(int index)
        {
            if (UIController.instance.IsMenuInputLocked(UIType.ItemSelection))
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            ItemSelectionChoiceData choice = _choices[index];

            if (choice.itemType == ItemSelectionTypeEnum.Skill &&
                ItemDataManager.Instance.GetSkillAttributeFromPool(choice.itemIndex).DetailAttribute.SkillLevel == SkillLevelEnum.UltimatePath)
            {
                ShowSkillDetail(choice.itemIndex);
                return;
            }

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuSelect);
            choice.button.OnClick();

            switch (choice.itemType)
            {
                case ItemSelectionTypeEnum.Stat:
                    ItemDataManager.Instance.AddBonusToOwn(choice.itemIndex);
                    break;
                case ItemSelectionTypeEnum.Skill:
                    ItemDataManager.Instance.AddSkillToOwn(choice.itemIndex);
                    break;
            }

            CloseAfterPick();
        }

        /// <summary>
        /// Fills the path entries with the skill's two ultimate levels; path i is Ultimate_A plus
        /// i.
        /// </summary>
        private void ShowSkillDetail(int skillPoolIndex)
        {
            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuEnter);

            SkillDetailSciptableObject skillDetail = ItemDataManager.Instance.GetSkillDetailFromPool(skillPoolIndex);

            for (int i = 0; i < pathControllers.Length; i++)
            {
                // Attribute entry n holds skill level n + 1.
                DetailAttribute pathAttribute = skillDetail.SkillAttributeList[(int)SkillLevelEnum.Ultimate_A + i - 1].DetailAttribute;
                pathControllers[i].SetAppearance(skillDetail.itemIcon, pathAttribute.Name, pathAttribute.description, skillPoolIndex);
            }

            SetState(ItemSelectionStateEnum.SkillDetail);
            ResetIndex();

            // Input waits for the panel fade so the confirm that opened it does not pick a path.
            UIController.instance.SetIsLockInput(true);
            CanvasGroup skillDetailCanvasGroup = skillDetailPanel.GetComponent<CanvasGroup>();
            skillDetailCanvasGroup.alpha = 0;
            LeanTween.value(gameObject, 0, 1, LeanTweenHelper.ConvertFrameToSeconds(5, 30))
                .setOnUpdate((float alpha) => { skillDetailCanvasGroup.alpha = alpha; })
                .setEase(LeanTweenType.easeOutExpo)
                .setIgnoreTimeScale(true)
                .setOnComplete(() => { UIController.instance.SetIsLockInput(false); });
        }

        private void OnClickPath(int index)
        {
            if (UIController.instance.IsMenuInputLocked(UIType.ItemSelection))
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuSelect);
            pathControllers[index].OnClick();

            ItemDataManager.Instance.AddSkillToOwn(pathControllers[index].GetItemIndex(), SkillLevelEnum.Ultimate_A + index);

            CloseAfterPick();
        }

        /// <summary>
        /// Spends one reroll to deal new cards from the same pool; without rerolls left it only
        /// plays the disabled sound.
        /// </summary>
        private void OnClickReroll()
        {
            if (UIController.instance.IsMenuInputLocked(UIType.ItemSelection) || ConstantData.RerollCount <= 0)
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuDisabled);
                return;
            }

            AudioController.Instance.PlayOneShotSfx(Globals.SfxMenuSelect);

            ConstantData.RerollCount--;
            ConstantData.UsedRerollCount++;

            // The reroll button keeps the selection, so it can be pressed again; leaving it sideways
            // lands on the first new card.
            RandomItem();
            _lastCardIndex = 0;
            UpdateRerollDisplay();

            foreach (ItemSelectionChoiceData choice in _choices)
            {
                if (!choice.isTier3)
                {
                    choice.button.TweenGlow(LeanTweenHelper.ConvertFrameToSeconds(10, 30));
                }
            }
        }

        /// <summary>
        /// Locks input at once so nothing can be picked twice, then closes once the click has
        /// played; the health bar is refreshed because a stat may change health.
        /// </summary>
        private void CloseAfterPick()
        {
            UIController.instance.SetIsLockInput(true);
            LeanTween.delayedCall(LeanTweenHelper.ConvertFrameToSeconds(10, 30), () =>
            {
                UIController.instance.UpdateHealthBar(PlayerDataManager.Instance.GetCurrentHealth() /
                                                      PlayerDataManager.Instance.GetCurrentMaxHealth());
                UIController.instance.CloseMenu();
            }).setIgnoreTimeScale(true);
        }

        /// <summary>
        /// Restores time scale and releases any held axis so the menu input does not leak into
        /// gameplay; the root is hidden and input unlocked after 0.1 s of unscaled time, which also
        /// lets the next queued pick open. A pick shown again within that time cancels it.
        /// </summary>
        public void TeardownDisplay()
        {
            UIController.instance.SetIsLockInput(true);
            InputSystem.InputMapper.Instance.ForceAxisUp();
            Time.timeScale = 1;
            _teardownLeanTweenId = LeanTween.delayedCall(0.1f, () =>
            {
                rootObject.SetActive(false);
                UIController.instance.OnMenuClosed();
            }).setIgnoreTimeScale(true).id;
        }
    }
}
