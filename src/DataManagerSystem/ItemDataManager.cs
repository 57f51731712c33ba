/*
 * Holds the scriptable-object catalogues of stat bonuses, skills, permanent and temporary bonuses
 * and corruptions, and builds from them the choices offered to the player. Start fills the lookup
 * dictionaries and the per-skill tier and sync tables, while SetupBonusPool rebuilds the offer
 * pools from the levels stored in ConstantData.OwnBonusLevels and OwnSkillLevels. An index into an
 * own or unown sub-pool maps to a main-pool index through CompareBonusIndex or CompareSkillIndex,
 * and AddBonusToOwn and AddSkillToOwn take main-pool indices, raise the stored level and refresh
 * player stats. The catalogue arrays are also indexed by enum value, so their order must match
 * BonusTypeEnum and SkillTypeEnum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AchievementSystem;
using FactorySystem;
using ItemSystem;
using MenuSystem;
using PlayerSystem;
using SkillSystem;
using UnityEngine;
using Utilities;
using Random = UnityEngine.Random;

namespace DataManagerSystem
{
    public class ItemDataManager : MonoBehaviour
    {
    #region Instance

        /// <summary>
        /// Singleton reference set in Awake; it stays null until an instance has woken.
        /// </summary>
        public static ItemDataManager Instance;

    #endregion Instance

    #region Private Serialize Variable

        /// <summary>
        /// Indexed both by loop position and by (int)bonusType, so element i must describe bonus
        /// type i; its bonusStructList length fixes how many levels that bonus has.
        /// </summary>
        [SerializeField] private BonusDetailScriptableObject[] bonusDetailScriptableObjectList;

        [Space]
        [SerializeField] private PermanentBonusDetailScriptableObject[] permanentBonusDetailScriptableObjects;

        [Space]
        [SerializeField] private TemporaryBonusDetailScriptableObject[] temporaryBonusDetailScriptableObjects;

        /// <summary>
        /// Element i must be skill type i; the first entries, one per WeaponTypeEnum value, are
        /// treated as weapons.
        /// </summary>
        [Space]
        [SerializeField] private SkillDetailSciptableObject[] skillDetailSciptableObjectList;

        [Space]
        [SerializeField] private ItemSystem.CorruptionSystem.CorruptionDataScriptableObject[] corruptionDataScriptableObjects;

        [SerializeField] private ItemSystem.CorruptionSystem.CorruptionRewardScriptableObject corruptionRewardScriptableObject;

    #endregion Private Serialize Variable

    #region Private Variable

        /// <summary>
        /// Offer pools, null until ClearPool first runs. The own and unown lists split the main
        /// pools by whether the player already holds a level in that entry.
        /// </summary>
        private List<BonusDetailScriptableObject> _bonusDetailPool;
        private List<SkillData> _skillDataPool;

        private List<BonusDetailScriptableObject> _ownBonusIndexPool;
        private List<BonusDetailScriptableObject> _unownBonusIndexPool;

        private List<SkillData> _ownSkillIndexPool;
        private List<SkillData> _unownSkillIndexPool;

        //  Skill Tier
        private List<int> _skillTiers = new List<int>();

        //  Tier 1 Skill In Boss Chest
        private List<SkillTypeEnum> _skillTier1 = new List<SkillTypeEnum>();

    #endregion Private Variable

    #region Dictionary

        /// <summary>
        /// Lookup tables keyed by each asset's type and filled once in Start; a duplicate type in
        /// the serialized arrays makes Dictionary.Add throw there.
        /// </summary>
        private Dictionary<UpgradeTypeEnum, PermanentBonusDetailScriptableObject>
            _permanentBonusDetailScriptableObjects =
                new Dictionary<UpgradeTypeEnum, PermanentBonusDetailScriptableObject>();

        private Dictionary<TemporaryBonusType, TemporaryBonusDetailScriptableObject>
            _temporaryBonusDetailScriptableObjects =
                new Dictionary<TemporaryBonusType, TemporaryBonusDetailScriptableObject>();

        private Dictionary<ItemSystem.CorruptionSystem.CorruptionTypeEnum, ItemSystem.CorruptionSystem.CorruptionDataScriptableObject>
            _corruptionDataScriptableObjects =
                new Dictionary<ItemSystem.CorruptionSystem.CorruptionTypeEnum, ItemSystem.CorruptionSystem.CorruptionDataScriptableObject>();

        //  List Index is SkillIndex's
        private List<List<SkillTypeEnum>> _skillSyncList = new List<List<SkillTypeEnum>>();

        //  List Index is SkillIndex's
        //  List in list is Skill Type that its required
        private List<SkillSyncResultList> _skillSyncResultList = new List<SkillSyncResultList>();
    #endregion

        private void Awake()
        {
            // A second instance removes only this component, not its GameObject, and leaves the
            // existing Instance in place.
            if (Instance != null && Instance != this)
            {
                DestroyImmediate(this);
                return;
            }

            Instance = this;
        }

        /// <summary>
        /// Must run before any pool getter or Compare method. It replaces all six lists, so indices
        /// taken from an earlier pool no longer refer to the same entries. isChest only affects
        /// skills, where it drops UltimatePath entries.
        /// </summary>
        public void SetupBonusPool(bool isChest)
        {
            ClearPool();

            SetupBonusStat();
            SetupBonusSkill(isChest);
        }

        /// <summary>
        /// The dictionaries and tier tables are built here rather than in Awake, so GetSkillTier,
        /// the sync getters and the detail lookups are filled only after Start.
        /// </summary>
        private void Start()
        {
            SetupPermanentBonusDictionary();
            SetupTemporaryBonusDictionary();
            SetupCorruptionDictionary();

            SetAllTierAndSyncData();
        }

        private void SetupBonusStat()
        {
            // Entry i is skipped when it is already at its top level or its next level is gated by
            // player level. Each remaining entry goes into the main pool and into exactly one of
            // the own or unown pools, so their counts add up to the main pool count.
            for (int i = 0; i < bonusDetailScriptableObjectList.Length; i++)
            {
                if (CheckIsMaxLevelBonus(i)) continue;
                if (!IsBonusReachUnlockedLevel(i)) continue;
                
                _bonusDetailPool.Add(bonusDetailScriptableObjectList[i]);

                if (CheckIsOwnBonus(i))
                {
                    _ownBonusIndexPool.Add(bonusDetailScriptableObjectList[i]);
                    continue;
                }

                _unownBonusIndexPool.Add(bonusDetailScriptableObjectList[i]);
            }
        }

        private bool IsBonusReachUnlockedLevel(int bonusIndex)
        {
            // Gates by the level already owned: levels 0 and 1 are always offered, level 2 needs
            // player level 9, level 3 needs 12, level 4 needs 16, and any higher level is never
            // offered. Example: a bonus held at level 3 appears only from player level 12.
            switch (ConstantData.OwnBonusLevels[bonusIndex])
            {
                case 0:
                case 1:
                    return true;
                case 2:
                    return PlayerDataManager.Instance.GetCurrentLevel() >= 9;
                case 3:
                    return PlayerDataManager.Instance.GetCurrentLevel() >= 12;
                case 4:
                    return PlayerDataManager.Instance.GetCurrentLevel() >= 16;
            }

            return false;
        }

        private bool CheckIsMaxLevelBonus(int bonusIndex)
        {
            // The top level is the last index of bonusStructList, so a list of 5 structs means
            // levels 0 to 4 and a bonus at 4 is maxed.
            return ConstantData.OwnBonusLevels[bonusIndex] == bonusDetailScriptableObjectList[bonusIndex].bonusStructList.Length - 1;
        }

        private bool CheckIsOwnBonus(int bonusIndex)
        {
            // Level 0 means not owned.
            return ConstantData.OwnBonusLevels[bonusIndex] != 0;
        }

        public int GetBonusPoolCount()
        {
            return _bonusDetailPool.Count;
        }

        public int GetOwnBonusPoolCount()
        {
            return _ownBonusIndexPool.Count;
        }

        public int GetUnownBonusPoolCount()
        {
            return _unownBonusIndexPool.Count;
        }

        /// <summary>
        /// Return Index Matching all of bonus index pool
        /// </summary>
        /// <param name="isOwn">If True it Return Index Own Bonus List</param>
        /// <param name="bonusPoolIndex"></param>
        /// <returns></returns>
        public int CompareBonusIndex(bool isOwn, int bonusPoolIndex)
        {
            // Matches by bonusType; the loop keeps the last match and returns 0 when none matches.
            // bonusPoolIndex must be valid for the chosen sub-pool or the indexer throws.
            List<BonusDetailScriptableObject> destiny = isOwn ? _ownBonusIndexPool : _unownBonusIndexPool;

            int index = 0;

            for (int i = 0; i < _bonusDetailPool.Count; i++)
            {
                if (_bonusDetailPool[i].bonusType == destiny[bonusPoolIndex].bonusType)
                {
                    index = i;
                }
            }

            return index;
        }

        public BonusDetailScriptableObject GetBonusDetail(int bonusPoolIndex)
        {
            return _bonusDetailPool[bonusPoolIndex];
        }

        public BonusDetailScriptableObject[] GetBonusDetailList()
        {
            return bonusDetailScriptableObjectList;
        }

        public void AddBonusToOwn(int bonusIndex)
        {
            // bonusIndex is a main-pool index, but the level array is addressed by bonus type, not
            // by pool position.
            var tempBonusType = _bonusDetailPool[bonusIndex].bonusType;

            ConstantData.OwnBonusLevels[(int)tempBonusType]++;

            // Caps the level at the last bonusStructList index, so a grant at the top level leaves
            // it unchanged.
            if (ConstantData.OwnBonusLevels[(int)tempBonusType] >= bonusDetailScriptableObjectList[(int)tempBonusType].bonusStructList.Length)
            {
                ConstantData.OwnBonusLevels[(int)tempBonusType] =
                    bonusDetailScriptableObjectList[(int)tempBonusType].bonusStructList.Length - 1;
            }

            // Item stats are refreshed before the summed stats are recomputed.
            PlayerDataManager.Instance.UpdateItemStat();
            PlayerDataManager.Instance.UpdateSumStat();
        }

        private void SetupBonusSkill(bool isChest)
        {
            // Checks run in this order: unowned weapons are never offered, then skills whose
            // prerequisites are not all at an ultimate level, skills whose next level is gated by
            // player level, skills already at an ultimate level and, once the skill cap is
            // reached, any skill not yet owned.
            for (int i = 0; i < skillDetailSciptableObjectList.Length; i++)
            {
                //  Check is weapon and not own
                if (i < Enum.GetValues(typeof(WeaponTypeEnum)).Length && !IsOwnSkill(i)) continue;

                //  Check is this skill lock
                if (IsSkillLock(i)) continue;

                //  Check is this skill reach unlocked level
                if (!IsSpellReachUnlockedLevel(i)) continue;

                //  Check is this skill max level
                if (IsMaxLevelSkill(i)) continue;

                //  if have max skill and this not own
                if (IsHaveMaxSkill() && !IsOwnSkill(i)) continue;
                
                //  Check All Attribute
                foreach (SkillAttribute attribute in skillDetailSciptableObjectList[i].SkillAttributeList)
                {
                    // Only attributes whose levelUnlockRequire equals the skill's current level
                    // are offered, which makes them the next step; when several attributes share
                    // that requirement, each becomes its own pool entry.
                    if (attribute.DetailAttribute.levelUnlockRequire != ConstantData.OwnSkillLevels[i]) continue;
                    
                    //  If isChest skill must not has ultimate path
                    if (isChest && attribute.DetailAttribute.SkillLevel == SkillLevelEnum.UltimatePath) continue;

                    //  Add Spell to Spell Pool
                    _skillDataPool.Add(new SkillData()
                    {
                        SkillTypeEnum = skillDetailSciptableObjectList[i].SkillTypeEnum,
                        SkillAttribute = attribute
                    });

                    // Each list gets its own SkillData instance, and every entry lands in exactly
                    // one of the own or unown pools.
                    if (IsOwnSkill(i))
                    {
                        _ownSkillIndexPool.Add(new SkillData()
                        {
                            SkillTypeEnum = skillDetailSciptableObjectList[i].SkillTypeEnum,
                            SkillAttribute = attribute
                        });
                    }
                    else
                    {
                        _unownSkillIndexPool.Add(new SkillData()
                        {
                            SkillTypeEnum = skillDetailSciptableObjectList[i].SkillTypeEnum,
                            SkillAttribute = attribute
                        });
                    }
                }
            }
        }

        private bool IsHaveMaxSkill()
        {
            // Counts every owned skill, weapons included, against Globals.LimitSkillCount.
            var countOwnSkill = ConstantData.OwnSkillLevels.Count(
                skillLevelEnum => (int) skillLevelEnum != 0
            );

            return countOwnSkill >= Globals.LimitSkillCount;
        }

        private bool IsSkillLock(int magicIndex)
        {
            // A skill with no prerequisites is never locked; otherwise every prerequisite must sit
            // at Ultimate_A or Ultimate_B.
            if (skillDetailSciptableObjectList[magicIndex].SkillUnlockRequireList.Length == 0)
                return false;
            foreach (SkillTypeEnum skillType in skillDetailSciptableObjectList[magicIndex].SkillUnlockRequireList)
            {
                if (!IsLevelAllowSync((int)skillType))
                    return true;
            }

            return false;
        }

        private bool IsMaxLevelSkill(int skillIndex)
        {
            // Both ultimate branches count as the top level.
            return ConstantData.OwnSkillLevels[skillIndex] == SkillLevelEnum.Ultimate_A ||
                   ConstantData.OwnSkillLevels[skillIndex] == SkillLevelEnum.Ultimate_B;
        }

        private bool IsLevelAllowSync(int skillIndex)
        {
            return ConstantData.OwnSkillLevels[skillIndex] == SkillLevelEnum.Ultimate_A ||
                   ConstantData.OwnSkillLevels[skillIndex] == SkillLevelEnum.Ultimate_B;
        }

        private bool IsSpellReachUnlockedLevel(int skillIndex)
        {
            // Gates by the skill's current level: NotLearned and Beginner are always open,
            // Intermediate needs player level 11, Expert 15, Master, Legendary and UltimatePath
            // 20, and the ultimate levels are closed. Any other enum value throws.
            switch (ConstantData.OwnSkillLevels[skillIndex])
            {
                case SkillLevelEnum.NotLearned:
                case SkillLevelEnum.Beginner:
                    return true;
                case SkillLevelEnum.Intermediate:
                    return PlayerDataManager.Instance.GetCurrentLevel() >= 11;
                case SkillLevelEnum.Expert:
                    return PlayerDataManager.Instance.GetCurrentLevel() >= 15;
                case SkillLevelEnum.Master:
                    return PlayerDataManager.Instance.GetCurrentLevel() >= 20;
                case SkillLevelEnum.Legendary:
                case SkillLevelEnum.UltimatePath:
                    return PlayerDataManager.Instance.GetCurrentLevel() >= 20;
                case SkillLevelEnum.Ultimate_A:
                case SkillLevelEnum.Ultimate_B:
                    return false;
            }

            throw new ArgumentOutOfRangeException();
        }

        public int GetCurrentWeapon()
        {
            // Returns the first owned index within the weapon range, or -1 when no weapon is
            // owned.
            for (int i = 0; i < Enum.GetValues(typeof(WeaponTypeEnum)).Length; i++)
            {
                if (IsOwnSkill(i)) return i;
            }

            return -1;
        }

        private bool IsOwnSkill(int skillIndex)
        {
            return (int)ConstantData.OwnSkillLevels[skillIndex] != 0;
        }

        public bool IsWeapon(int skillIndex)
        {
            SkillDetailSciptableObject skillDetail = GetSkillDetail(skillIndex);

            // Matches by enum name, so a skill counts as a weapon when its SkillTypeEnum name also
            // appears in WeaponTypeEnum.
            return EnumHelper.CreateStringListFromEnum<WeaponTypeEnum>()
                .Contains(skillDetail.SkillTypeEnum.ToString());
        }

        public int GetSkillPoolCount()
        {
            return _skillDataPool.Count;
        }

        public int GetOwnSkillPoolCount()
        {
            return _ownSkillIndexPool.Count;
        }

        public int GetUnownSkillPoolCount()
        {
            return _unownSkillIndexPool.Count;
        }

        /// <summary>
        /// Return Index Matching all of bonus index pool
        /// </summary>
        /// <param name="isOwn">If True it Return Index Own Bonus List</param>
        /// <param name="bonusPoolIndex"></param>
        /// <returns></returns>
        public int CompareSkillIndex(bool isOwn, int bonusPoolIndex)
        {
            // Returns the first main-pool entry with the same skill type and SkillLevel as the
            // chosen sub-pool entry, or 0 when none matches.
            List<SkillData> destiny = isOwn ? _ownSkillIndexPool : _unownSkillIndexPool;

            int index = 0;

            for (int i = 0; i < _skillDataPool.Count; i++)
            {
                if (_skillDataPool[i].SkillTypeEnum == destiny[bonusPoolIndex].SkillTypeEnum &&
                    _skillDataPool[i].SkillAttribute.DetailAttribute.SkillLevel ==
                    destiny[bonusPoolIndex].SkillAttribute.DetailAttribute.SkillLevel)
                {
                    index = i;
                    break;
                }
            }

            return index;
        }
        
        public SkillAttribute GetSkillAttributeFromPool(int skillPoolIndex)
        {
            SkillTypeEnum skillType = _skillDataPool[skillPoolIndex].SkillTypeEnum;
            SkillLevelEnum skillLevel = _skillDataPool[skillPoolIndex].SkillAttribute.DetailAttribute.SkillLevel;

            // Looks the attribute up again in the catalogue by type and level, treating
            // SkillAttributeList as ordered by level with level 1 at element 0. Example: a pool
            // entry at level 3 reads element 2.
            return skillDetailSciptableObjectList[(int) skillType].SkillAttributeList[(int) skillLevel - 1];
        }

        public SkillAttribute GetSkillAttribute(int skillIndex)
        {
            // Valid only for owned skills: a stored level of 0 gives index -1 and throws.
            return skillDetailSciptableObjectList[skillIndex]
                .SkillAttributeList[(int) ConstantData.OwnSkillLevels[skillIndex] - 1];
        }

        public SkillDetailSciptableObject GetSkillDetail(int skillIndex)
        {
            return skillDetailSciptableObjectList[skillIndex];
        }

        public SkillDetailSciptableObject GetSkillDetailFromPool(int skillPoolIndex)
        {
            // Only the skill type of the pool entry is used.
            SkillTypeEnum skillType = _skillDataPool[skillPoolIndex].SkillTypeEnum;

            return skillDetailSciptableObjectList[(int) skillType];
        }

        private void SetupPermanentBonusDictionary()
        {
            foreach (PermanentBonusDetailScriptableObject permanentBonusDetailScriptableObject in
                permanentBonusDetailScriptableObjects)
            {
                _permanentBonusDetailScriptableObjects.Add(
                    permanentBonusDetailScriptableObject.bonusType,
                    permanentBonusDetailScriptableObject
                );
            }
        }

        private void SetupTemporaryBonusDictionary()
        {
            foreach (TemporaryBonusDetailScriptableObject temporaryBonusDetailScriptableObject in
                temporaryBonusDetailScriptableObjects)
            {
                _temporaryBonusDetailScriptableObjects.Add(
                    temporaryBonusDetailScriptableObject.bonusType,
                    temporaryBonusDetailScriptableObject
                );
            }
        }
        
        public int ConvertLevelEnumToInt(SkillLevelEnum levelEnum, bool isWeapon)
        {
            // Both ultimate branches map to 7; every other level maps to its own enum value.
            switch (levelEnum)
            {
                case SkillLevelEnum.NotLearned:
                case SkillLevelEnum.Beginner:
                case SkillLevelEnum.Intermediate:
                case SkillLevelEnum.Expert:
                case SkillLevelEnum.Master:
                case SkillLevelEnum.Legendary:
                case SkillLevelEnum.UltimatePath:
                    return (int)levelEnum;
                case SkillLevelEnum.Ultimate_A:
                case SkillLevelEnum.Ultimate_B:
                    return 7;
                default:
                    throw new ArgumentOutOfRangeException(nameof(levelEnum), levelEnum,
                        "ADD NEW LEVEL ENUM AT ItemDataManager.cs");
            }
        }

        private bool IsSkillTier1(int skillIndex)
        {
            // Tier 1 means no prerequisites.
            return skillDetailSciptableObjectList[skillIndex].SkillUnlockRequireList.Length == 0;
        }

        private bool IsSkillTier2(int skillIndex)
        {
            // Tier 2 means every prerequisite is tier 1; a skill with none would also pass, but
            // SetAllTierAndSyncData tests tier 1 first.
            foreach (var skill in skillDetailSciptableObjectList[skillIndex].SkillUnlockRequireList)
            {
                if (!IsSkillTier1((int)skill))
                    return false;
            }

            return true;
        }

        private void SetAllTierAndSyncData()
        {
            // Appends one entry per catalogue skill to _skillTiers, _skillSyncList and
            // _skillSyncResultList, so all three are indexed by catalogue position and must be
            // built once, in Start.
            for (int i = 0; i < skillDetailSciptableObjectList.Length; i++)
            {
                //  Tier
                if (IsSkillTier1(i))
                {
                    // Tier-1 skills past index 4 also go into the boss chest list.
                    _skillTiers.Add(1);
                    
                    //  Add Only Magic to Boss Chest
                    if (i > 4)
                        _skillTier1.Add(skillDetailSciptableObjectList[i].SkillTypeEnum);
                }
                else if (IsSkillTier2(i))
                {
                    _skillTiers.Add(2);
                }
                else
                {
                    _skillTiers.Add(3);
                }

                //  Sync List
                var list = new List<SkillTypeEnum>();
                // For skill i, every other skill that requires it is a sync result, and that
                // skill's other prerequisites are the partners i syncs with. Example: if C
                // requires A and B, then for A the partner list is [B] and the result list is [C].
                var sync = new SkillSyncResultList()
                {
                    skillSyncResultList = new List<SkillTypeEnum>()
                };

                foreach (var skill in skillDetailSciptableObjectList)
                {
                    if (skill.SkillTypeEnum == skillDetailSciptableObjectList[i].SkillTypeEnum) continue;

                    //  If another skill have our skill in its require list
                    if (!skill.SkillUnlockRequireList.Contains(skillDetailSciptableObjectList[i].SkillTypeEnum))
                        continue;

                    //  Sync
                    foreach (var syncSkill in skill.SkillUnlockRequireList)
                    {
                        // Partners are deduplicated and exclude the skill itself.
                        if (!list.Contains(syncSkill) &&
                            skillDetailSciptableObjectList[i].SkillTypeEnum != syncSkill)
                        {
                            list.Add(syncSkill);
                        }
                    }
                    
                    sync.skillSyncResultList.Add(skill.SkillTypeEnum);
                }

                _skillSyncList.Add(list);
                _skillSyncResultList.Add(sync);
            }
        }

        /// <summary>
        /// Valid only after Start has built the tables.
        /// </summary>
        public int GetSkillTier(int skillIndex) => _skillTiers[skillIndex];

        public List<SkillTypeEnum> GetSkillTier1List() => _skillTier1;

        public List<SkillTypeEnum> GetAllSyncableSkill(int skillIndex) => _skillSyncList[skillIndex];
        
        public List<SkillTypeEnum> GetAllSyncResultSkill(int skillIndex) => _skillSyncResultList[skillIndex].skillSyncResultList;

        public void AddSkillToOwn(int magicIndex, SkillLevelEnum skillLevelEnum = SkillLevelEnum.NotLearned)
        {
            // magicIndex is a main-pool index; a non-zero skillLevelEnum overrides the pool
            // entry's level, while the default keeps it.
            SkillTypeEnum skillType = _skillDataPool[magicIndex].SkillTypeEnum;
            SkillLevelEnum skillLevel = _skillDataPool[magicIndex].SkillAttribute.DetailAttribute.SkillLevel;

            if ((int) skillLevelEnum != 0)
            {
                skillLevel = skillLevelEnum;
            }
            
            // The level is written to both OwnSkillLevels and TrySkillLevels before the
            // achievement checks and the stat update run.
            ConstantData.OwnSkillLevels[(int) skillType] = skillLevel;
            ConstantData.TrySkillLevels[(int) skillType] = skillLevel;
            AchievementHelper.CheckTrySkill();
            AchievementHelper.CheckUnlockTier3(skillType);
            
            PlayerDataManager.Instance.UpdateSkillStat(skillType);
            
            //  Check if this skill is new then add new skill icon
            if (skillLevel == SkillLevelEnum.Beginner)
            {
                // A Beginner level marks a newly learned skill, so its icon is added to the UI.
                UIController.instance.AddNewSkillIcon(GetSkillDetail((int)skillType).itemIcon);
            }
        }

        public bool IsAllPermanentUpgradeMaxLevel()
        {
            foreach (var pair in _permanentBonusDetailScriptableObjects)
            {
                var bonusSO = GetPermanentBonusDetail(pair.Key);
                // Permanent levels run up to bonusStructList.Length, one past the stat bonuses'
                // cap; any entry below its length returns false, and an empty dictionary returns
                // true.
                var curBonusLevel = ConstantData.PermanentBonusLevels[(int) pair.Key];

                if (curBonusLevel < bonusSO.bonusStructList.Length)
                    return false;
            }

            return true;
        }

        public PermanentBonusDetailScriptableObject GetPermanentBonusDetail(UpgradeTypeEnum upgradeTypeEnum)
        {
            // A missing key logs errors and returns null instead of throwing.
            if (_permanentBonusDetailScriptableObjects.ContainsKey(upgradeTypeEnum))
                return _permanentBonusDetailScriptableObjects[upgradeTypeEnum];

            Debug.LogError(upgradeTypeEnum + " NOT FOUND");
            Debug.LogError(_permanentBonusDetailScriptableObjects.Count);
            return null;
        }

        public PermanentBonusDetailScriptableObject[] GetPermanentBonusDetail()
        {
            return permanentBonusDetailScriptableObjects;
        }

        public TemporaryBonusDetailScriptableObject GetTemporaryBonusDetail(
            TemporaryBonusType bonusTypeEnum
        )
        {
            if (_temporaryBonusDetailScriptableObjects.ContainsKey(bonusTypeEnum))
            {
                return _temporaryBonusDetailScriptableObjects[bonusTypeEnum];
            }

            Debug.LogError("TEMPORARY BONUS TYPE NOT FOUND");
            return null;
        }

        public TemporaryBonusDetailScriptableObject[] GetTemporaryBonusDetails()
        {
            return temporaryBonusDetailScriptableObjects;
        }

        private void SetupCorruptionDictionary()
        {
            foreach (var corruptionData in corruptionDataScriptableObjects)
            {
                _corruptionDataScriptableObjects.Add(corruptionData.CorruptionType, corruptionData);
            }
        }

        public ItemSystem.CorruptionSystem.CorruptionDataScriptableObject
            GetCorruptionDetail(ItemSystem.CorruptionSystem.CorruptionTypeEnum corruptionTypeEnum)
        {
            // Uses the indexer directly, so an unknown type throws KeyNotFoundException.
            return _corruptionDataScriptableObjects[corruptionTypeEnum];
        }

        public ItemSystem.CorruptionSystem.CorruptionRewardScriptableObject GetCorruptionReward()
        {
            return corruptionRewardScriptableObject;
        }

        public void ClearPool()
        {
            // Assigns fresh lists rather than clearing the old ones, so every pool starts empty
            // for SetupBonusPool.
            _bonusDetailPool = new List<BonusDetailScriptableObject>();
            _skillDataPool = new List<SkillData>();
            
            _ownBonusIndexPool = new List<BonusDetailScriptableObject>();
            _ownSkillIndexPool = new List<SkillData>();
            
            _unownBonusIndexPool = new List<BonusDetailScriptableObject>();
            _unownSkillIndexPool = new List<SkillData>();
        }

        public void ResetBonus()
        {
            // New zero-filled arrays sized by the enum counts, which marks every bonus and skill
            // as not owned.
            ConstantData.OwnBonusLevels = new int[Enum.GetValues(typeof(BonusTypeEnum)).Length];
            ConstantData.OwnSkillLevels = new SkillLevelEnum[Enum.GetValues(typeof(SkillTypeEnum)).Length];
        }
    }
}
