/*
 * Holds the player's run state as a scene singleton: HP, experience, level, kill count, the burst
 * gauge and several stat layers. Bonus layers are read from the item, permanent-upgrade, character
 * and temporary-bonus tables, using the level arrays in ConstantData. UpdateAllStat refreshes
 * those layers. UpdateSumStat then folds them, the timed buffs and the burst bonus into _sumStat,
 * which every GetCurrent* stat getter reads. Timed effects run as LeanTween delayed calls whose
 * ids are stored so ResetBurst and ResetVariable can cancel them, and SetupCurrentStat must supply
 * the status and animation controllers before a burst heals or glows.
 */
using System.Collections.Generic;
using ItemSystem;
using MenuSystem.Bestiary.PlayerCharacter;
using UnityEngine;

namespace PlayerSystem
{
    public class PlayerDataManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake to the first instance that wakes; other systems reach the manager through
        /// this field.
        /// </summary>
        public static PlayerDataManager Instance;

        [SerializeField] private GameObject playerPrefab;
        [SerializeField] private SkillSystem.PlayerSkillController playerSkillController;

        /// <summary>
        /// Base stats from the inspector and the first term of the sum in UpdateSumStat, so every
        /// derived stat moves with them.
        /// </summary>
        [Space]
        [SerializeField] private EntitySystem.PlayerMainStatStruct mainStat;
        [Header("Player Description Data")]
        [SerializeField] private PlayerCharacterDataContainer playerCharacterDataContainer;

        [Space]
        [Header("Burst")]
        [SerializeField] private BurstParticleController burstParticleController;
        [SerializeField] private SkillSystem.MageBurstController mageBurstController;
        [SerializeField] private SkillSystem.SageBurstController sageBurstController;

        /// <summary>
        /// Replaced in Start with ItemDataManager's bonus list. UpdateItemStat indexes it at fixed
        /// positions 0 to 7, so it needs at least eight entries in that order.
        /// </summary>
        public BonusDetailScriptableObject[] _bonusDetailScriptableObjectList;
        
        /// <summary>
        /// Current HP is stored apart from max HP and is not clamped to it by this class.
        /// </summary>
        private float _currentHp;
        private float _currentEXP;
        private int _currentLevel;
        private int _killCount;

        /// <summary>
        /// Stat layers that UpdateSumStat combines with the struct's + operator; each is rebuilt by
        /// its own Update* method or by ResetVariable.
        /// </summary>
        private EntitySystem.PlayerMainStatStruct _itemBonusStat;
        private EntitySystem.PlayerMainStatStruct _upgradeBonusStat;
        private EntitySystem.PlayerMainStatStruct _characterBonusStat;
        /// <summary>
        /// Grows only through AddMainStat and is cleared only in ResetVariable.
        /// </summary>
        private EntitySystem.PlayerMainStatStruct _debugBonusStat;
        /// <summary>
        /// Values chosen from the temporary-bonus tables; some feed _sumStat directly, others are
        /// read by revive, healing, start-up and on-kill logic.
        /// </summary>
        private TemporaryBonusStruct _temporaryBonusStat;
        /// <summary>
        /// The entry that AddKillEnemiesAttackBoost puts into _buffStatList while the on-kill
        /// damage boost runs; it is removed again by value.
        /// </summary>
        private EntitySystem.PlayerMainStatStruct _temporaryBonusOnKillStat;
        /// <summary>
        /// Id of the delayed call that ends the on-kill boost. When LeanTween no longer finds it,
        /// no boost is running.
        /// </summary>
        private int _temporaryBonusOnKillLeanTweenId;
        private EntitySystem.PlayerMainStatStruct _burstBonusStat;
        
        /// <summary>
        /// Fractional bonuses kept outside PlayerMainStatStruct; the GetCurrentBonus* methods add
        /// the character and upgrade parts together.
        /// </summary>
        private float _characterWeaponDamageBonusStat;
        private float _characterMagicDamageBonusStat;
        private float _characterCooldownBonusStat;
        private float _upgradeWeaponDamageBonusStat;
        private float _upgradeMagicDamageBonusStat;
        private float _upgradeCooldownBonusStat;
        
        /// <summary>
        /// Cached total that all stat getters read; it only changes when UpdateSumStat runs.
        /// </summary>
        private EntitySystem.PlayerMainStatStruct _sumStat;
        /// <summary>
        /// Raised by timed ticks and kills, compared with Globals.MaxBurstGauge, and set to 0 when
        /// a burst starts.
        /// </summary>
        private float _currentBurstGauge;
        private int _burstGaugeLeanTweenId;
        /// <summary>
        /// Gate checked by HandleBust and OnAdventurerHealing; true only between ActiveBurst and
        /// ResetBurst.
        /// </summary>
        private bool _isBurstActive;
        private int _burstDurationLeanTweenId;
        private int _burstLeanTweenId;
        
        private PlayerStatusController _statusController;
        private PlayerAnimationController _animationController;
        /// <summary>
        /// Active buff stats, including the on-kill boost entry. The second list holds only the
        /// timer ids from AddBuffStat, so ResetVariable can cancel them.
        /// </summary>
        private List<EntitySystem.PlayerMainStatStruct> _buffStatList = new List<EntitySystem.PlayerMainStatStruct>();
        private List<int> _buffStatLeanTweenList = new List<int>();
        /// <summary>
        /// Multiplier on move speed set through SetSpeedValue; 1 leaves the summed speed unchanged.
        /// </summary>
        private float _speedValue = 1;

        private void Awake()
        {
            // A second instance destroys only this component with DestroyImmediate, not its
            // GameObject, and the first instance stays registered.
            if (Instance != null && Instance != this)
            {
                DestroyImmediate(this);
                return;
            }
            Instance = this;
        }

        private void Start()
        {
            // UpdateItemStat depends on this list, so stat setup has to come after this Start has
            // run.
            _bonusDetailScriptableObjectList = DataManagerSystem.ItemDataManager.Instance.GetBonusDetailList();
        }
        
        public PlayerCharacterData GetPlayerCharacterDescriptionData(int playerCharacterIndex)
        {
            // The index is clamped into the list, so an index past either end returns the first or
            // last entry. For example, index 7 with 5 entries returns entry 4. An empty list
            // clamps to -1 and the lookup throws.
            return playerCharacterDataContainer.dataList[Mathf.Clamp(playerCharacterIndex, 0, playerCharacterDataContainer.dataList.Length - 1)];
        }
        public PlayerCharacterData GetPlayerCharacterDescriptionData(PlayerCharacterEnum playerCharacterEnum)
        {
            return GetPlayerCharacterDescriptionData((int)playerCharacterEnum);
        }

        public GameObject GetPlayerPrefab()
        {
            return playerPrefab;
        }

        /// <summary>
        /// Order matters here. UpdateAllStat has to fill _sumStat before HP is set to the new
        /// maximum. That assignment also replaces any HP change made inside UpdateItemStat.
        /// </summary>
        public void SetupCurrentStat(PlayerStatusController playerStatusController, PlayerAnimationController playerAnimationController)
        {
            _statusController = playerStatusController;
            _animationController = playerAnimationController;
            UpdateAllStat();
            _currentHp = GetCurrentMaxHealth();
            
            // The starting weapon level is the larger of Beginner and the temporary start-up
            // weapon level, so the bonus can only raise it. For example, a bonus of 2 above
            // Beginner's value starts the weapon at enum value 2.
            var tempStartUpWeaponLevel = GetTemporaryBonusStats().startUpWeaponLevel;
            var skillLevel = SkillSystem.SkillLevelEnum.Beginner;
            
            if (tempStartUpWeaponLevel > (int)skillLevel) skillLevel = (SkillSystem.SkillLevelEnum)tempStartUpWeaponLevel;
            
            // Writes the level into the global skill-level array and then asks the skill
            // controller to apply it to the start weapon.
            Utilities.ConstantData.OwnSkillLevels[(int)Utilities.ConstantData.StartWeapon] = skillLevel;
            UpdateSkillStat(Utilities.ConstantData.StartWeapon);
        }

        /// <summary>
        /// Kept apart from SetupCurrentStat; it resets EXP to 0 and the level to 1.
        /// </summary>
        public void SetupPlayerLevel()
        {
            _currentEXP = 0;
            _currentLevel = 1;
        }

        public void ResetKillCount()
        {
            _killCount = 0;
        }

        public int GetKillCount()
        {
            return _killCount;
        }

        /// <summary>
        /// Each kill also adds burst gauge and rolls for the on-kill damage boost.
        /// </summary>
        public void AddKillCount()
        {
            _killCount += 1;
            InCreasedBurstGaugeFromKillingMonster();
            AddKillEnemiesAttackBoost();
        }

        public float GetCurrentEXP()
        {
            return _currentEXP;
        }

        /// <summary>
        /// Only accumulates. Reaching the next level is decided elsewhere, and then LevelUp is
        /// called.
        /// </summary>
        public void AddEXP(float amount)
        {
            _currentEXP += amount;
        }

        public void LevelUp()
        {
            _currentLevel += 1;
            
            // Runs after the increment, so the achievement check can see the new level.
            AchievementSystem.AchievementHelper.CheckCurrentLevel();
        }

        public int GetCurrentLevel()
        {
            return _currentLevel;
        }

        /// <summary>
        /// The layers are refreshed first because UpdateSumStat reads all of them. Calling it
        /// earlier would sum stale values.
        /// </summary>
        public void UpdateAllStat()
        {
            UpdateItemStat();
            UpdateCharacterStat();
            UpdateBuildingBonusStat();
            UpdateTemporaryBonusStat();
            
            UpdateSumStat();
        }

        /// <summary>
        /// The player's own bonus level is used directly as the table index, so level 0 reads entry
        /// 0. The upgrade and temporary tables use level minus one and skip level 0. No clamp is
        /// applied, so a level past the table end throws.
        /// </summary>
        public void UpdateItemStat()
        {
            const int healthAdd = 0;
            // The old table health is captured before it is overwritten, so the change can be
            // applied to current HP below.
            var prevMaxHp = _itemBonusStat.health;
            _itemBonusStat.health = _bonusDetailScriptableObjectList[healthAdd].bonusStructList[Utilities.ConstantData.OwnBonusLevels[healthAdd]].bonusValue;
            // Current HP gains the difference between the new table value and the one applied
            // before, so a refresh with no new level heals nothing. For example, going from 20 to
            // 30 max health heals 10, so the hero's missing HP stays the same.
            if (Utilities.ConstantData.OwnBonusLevels[healthAdd] > 0)
            {
                var diffMaxHp = _itemBonusStat.health - prevMaxHp;
                _currentHp += diffMaxHp;
            }
            
            const int moveSpeedAdd = 1;
            _itemBonusStat.moveSpeed = _bonusDetailScriptableObjectList[moveSpeedAdd].bonusStructList[Utilities.ConstantData.OwnBonusLevels[moveSpeedAdd]].bonusValue;

            const int damageAdd = 2;
            _itemBonusStat.damage = _bonusDetailScriptableObjectList[damageAdd].bonusStructList[Utilities.ConstantData.OwnBonusLevels[damageAdd]].bonusValue;
            
            const int defenseAdd = 3;
            _itemBonusStat.defense = _bonusDetailScriptableObjectList[defenseAdd].bonusStructList[Utilities.ConstantData.OwnBonusLevels[defenseAdd]].bonusValue;
            
            const int growthAdd = 4;
            _itemBonusStat.growth = _bonusDetailScriptableObjectList[growthAdd].bonusStructList[Utilities.ConstantData.OwnBonusLevels[growthAdd]].bonusValue;
            
            const int criticalRateAdd = 5;
            _itemBonusStat.criticalRate = _bonusDetailScriptableObjectList[criticalRateAdd].bonusStructList[Utilities.ConstantData.OwnBonusLevels[criticalRateAdd]].bonusValue;
            
            const int criticalPowerAdd = 6;
            _itemBonusStat.criticalPower = _bonusDetailScriptableObjectList[criticalPowerAdd].bonusStructList[Utilities.ConstantData.OwnBonusLevels[criticalPowerAdd]].bonusValue;

            const int dropRateAdd = 7;
            _itemBonusStat.dropRate = _bonusDetailScriptableObjectList[dropRateAdd].bonusStructList[Utilities.ConstantData.OwnBonusLevels[dropRateAdd]].bonusValue;
        }

        /// <summary>
        /// Only the field for the selected character is written. Fields from an earlier character
        /// keep their values until ResetVariable zeroes them. Percent globals are divided by 100
        /// into fractions, for example 20 becomes 0.2.
        /// </summary>
        private void UpdateCharacterStat()
        {
            if (Utilities.ConstantData.CharacterEnum == PlayerCharacterEnum.Adventurer)
            {
                _characterBonusStat.growth = Utilities.Globals.BonusPercentAdventureExp / 100f;
            }

            if (Utilities.ConstantData.CharacterEnum == PlayerCharacterEnum.Knight)
            {
                _characterBonusStat.health = Utilities.Globals.BonusFlatKnightHp;
            }
            
            if (Utilities.ConstantData.CharacterEnum == PlayerCharacterEnum.Mage)
            {
                _characterMagicDamageBonusStat = Utilities.Globals.BonusPercentMageMagicDamage / 100f;
            }
            
            if (Utilities.ConstantData.CharacterEnum == PlayerCharacterEnum.Hunter)
            {
                _characterWeaponDamageBonusStat = Utilities.Globals.BonusPercentHunterWeaponDamage / 100f;
            }
            
            if (Utilities.ConstantData.CharacterEnum == PlayerCharacterEnum.Sage)
            {
                _characterCooldownBonusStat = Utilities.Globals.BonusPercentSageCooldown / 100f;
            }
        }

        /// <summary>
        /// Each bonus type with a level above 0 reads table entry level minus one, clamped to the
        /// table. Level 1 reads entry 0, and a level past the end reads the last entry. Level 0
        /// leaves the field as it was, which is default after ResetVariable. The (int) casts
        /// truncate, so 2.7 becomes 2.
        /// </summary>
        private void UpdateTemporaryBonusStat()
        {
            var temporaryBonusLevel = Utilities.ConstantData.TemporaryBonusLevel;
            var itemDataManager = DataManagerSystem.ItemDataManager.Instance;
            // The StarterLevel detail is fetched before its level check; later branches fetch
            // their own detail again.
            var currentTemporaryBonusDetail = itemDataManager.GetTemporaryBonusDetail(TemporaryBonusType.StarterLevel);

            if (temporaryBonusLevel[(int)TemporaryBonusType.StarterLevel] > 0)
            {
                _temporaryBonusStat.startUpBonusLevel = (int)currentTemporaryBonusDetail.bonusStruct[Mathf.Clamp(temporaryBonusLevel[(int)TemporaryBonusType.StarterLevel] - 1, 0, currentTemporaryBonusDetail.bonusStruct.Length - 1)].bonusValue;
            }

            if (temporaryBonusLevel[(int)TemporaryBonusType.StarterWeaponLevelUp] > 0)
            {
                currentTemporaryBonusDetail = itemDataManager.GetTemporaryBonusDetail(TemporaryBonusType.StarterWeaponLevelUp);
                _temporaryBonusStat.startUpWeaponLevel = (int)currentTemporaryBonusDetail.bonusStruct[Mathf.Clamp(temporaryBonusLevel[(int)TemporaryBonusType.StarterWeaponLevelUp] - 1, 0, currentTemporaryBonusDetail.bonusStruct.Length - 1)].bonusValue;
            }

            if (temporaryBonusLevel[(int)TemporaryBonusType.Revive] > 0)
            {
                currentTemporaryBonusDetail = itemDataManager.GetTemporaryBonusDetail(TemporaryBonusType.Revive);
                _temporaryBonusStat.reviveHealthPercentage = currentTemporaryBonusDetail.bonusStruct[Mathf.Clamp(temporaryBonusLevel[(int)TemporaryBonusType.Revive] - 1, 0, currentTemporaryBonusDetail.bonusStruct.Length - 1)].bonusValue;
            }

            if (temporaryBonusLevel[(int)TemporaryBonusType.OnLevelUpHealing] > 0)
            {
                currentTemporaryBonusDetail = itemDataManager.GetTemporaryBonusDetail(TemporaryBonusType.OnLevelUpHealing);
                _temporaryBonusStat.levelUpHealingValue = (int)currentTemporaryBonusDetail.bonusStruct[Mathf.Clamp(temporaryBonusLevel[(int)TemporaryBonusType.OnLevelUpHealing] - 1, 0, currentTemporaryBonusDetail.bonusStruct.Length - 1)].bonusValue;
            }

            if (temporaryBonusLevel[(int)TemporaryBonusType.DoubleHealingItemValue] > 0)
            {
                currentTemporaryBonusDetail = itemDataManager.GetTemporaryBonusDetail(TemporaryBonusType.DoubleHealingItemValue);
                _temporaryBonusStat.healingItemBonusValue = currentTemporaryBonusDetail.bonusStruct[Mathf.Clamp(temporaryBonusLevel[(int)TemporaryBonusType.DoubleHealingItemValue] - 1, 0, currentTemporaryBonusDetail.bonusStruct.Length - 1)].bonusValue;
            }
            
            if (temporaryBonusLevel[(int)TemporaryBonusType.UltimateRechargeRate] > 0)
            {
                currentTemporaryBonusDetail = itemDataManager.GetTemporaryBonusDetail(TemporaryBonusType.UltimateRechargeRate);
                _temporaryBonusStat.ultimateRechargeRateBonusValue = currentTemporaryBonusDetail.bonusStruct[Mathf.Clamp(temporaryBonusLevel[(int)TemporaryBonusType.UltimateRechargeRate] - 1, 0, currentTemporaryBonusDetail.bonusStruct.Length - 1)].bonusValue;
            }

            if (temporaryBonusLevel[(int)TemporaryBonusType.OnKillIncreaseDamage] > 0)
            {
                currentTemporaryBonusDetail = itemDataManager.GetTemporaryBonusDetail(TemporaryBonusType.OnKillIncreaseDamage);
                _temporaryBonusStat.increaseDamageOnKillPercentValue = currentTemporaryBonusDetail.bonusStruct[Mathf.Clamp(temporaryBonusLevel[(int)TemporaryBonusType.OnKillIncreaseDamage] - 1, 0, currentTemporaryBonusDetail.bonusStruct.Length - 1)].bonusValue;
                // This bonus's detail must be an OnKillIncreaseDamageChance, or the cast throws.
                // Its chance is a percent that AddKillEnemiesAttackBoost compares with a 0 to 100
                // roll.
                _temporaryBonusStat.increaseDamageOnKillChancePercentValue = ((OnKillIncreaseDamageChance)currentTemporaryBonusDetail).increaseChance;
                _temporaryBonusStat.increaseDamageOnKillDurationValue = ((OnKillIncreaseDamageChance)currentTemporaryBonusDetail).duration;
            }
            
            if (temporaryBonusLevel[(int)TemporaryBonusType.DamageIncrease] > 0)
            {
                currentTemporaryBonusDetail = itemDataManager.GetTemporaryBonusDetail(TemporaryBonusType.DamageIncrease);
                _temporaryBonusStat.damageBonusValue = currentTemporaryBonusDetail.bonusStruct[Mathf.Clamp(temporaryBonusLevel[(int)TemporaryBonusType.DamageIncrease] - 1, 0, currentTemporaryBonusDetail.bonusStruct.Length - 1)].bonusValue;
            }
            
            if (temporaryBonusLevel[(int)TemporaryBonusType.DefenseIncrease] > 0)
            {
                currentTemporaryBonusDetail = itemDataManager.GetTemporaryBonusDetail(TemporaryBonusType.DefenseIncrease);
                _temporaryBonusStat.defenseBonusValue = currentTemporaryBonusDetail.bonusStruct[Mathf.Clamp(temporaryBonusLevel[(int)TemporaryBonusType.DefenseIncrease] - 1, 0, currentTemporaryBonusDetail.bonusStruct.Length - 1)].bonusValue;
            }
            
            if (temporaryBonusLevel[(int)TemporaryBonusType.FlatHpIncrease] > 0)
            {
                currentTemporaryBonusDetail = itemDataManager.GetTemporaryBonusDetail(TemporaryBonusType.FlatHpIncrease);
                _temporaryBonusStat.flatMaxHpBonusValue = (int)currentTemporaryBonusDetail.bonusStruct[Mathf.Clamp(temporaryBonusLevel[(int)TemporaryBonusType.FlatHpIncrease] - 1, 0, currentTemporaryBonusDetail.bonusStruct.Length - 1)].bonusValue;
            }
        }

        /// <summary>
        /// Uses the same level-minus-one, clamped lookup over PermanentBonusLevels. Level 0 leaves
        /// the field untouched.
        /// </summary>
        private void UpdateBuildingBonusStat()
        {
            var upgradeLevels = Utilities.ConstantData.PermanentBonusLevels;
            // The Health detail is fetched up front; every other branch fetches its own detail.
            var currentPermanentBonusDetail =
                DataManagerSystem.ItemDataManager.Instance.GetPermanentBonusDetail(UpgradeTypeEnum.Health);

            if (upgradeLevels[(int)UpgradeTypeEnum.Health] > 0)
            {
                _upgradeBonusStat.health = currentPermanentBonusDetail.bonusStructList[Mathf.Clamp(upgradeLevels[(int)UpgradeTypeEnum.Health] - 1, 0, currentPermanentBonusDetail.bonusStructList.Length - 1)].bonusValue;
            }

            if (upgradeLevels[(int)UpgradeTypeEnum.MoveSpeed] > 0)
            {
                currentPermanentBonusDetail =
                    DataManagerSystem.ItemDataManager.Instance.GetPermanentBonusDetail(UpgradeTypeEnum.MoveSpeed);
                _upgradeBonusStat.moveSpeed = currentPermanentBonusDetail.bonusStructList[Mathf.Clamp(upgradeLevels[(int)UpgradeTypeEnum.MoveSpeed] - 1, 0, currentPermanentBonusDetail.bonusStructList.Length - 1)].bonusValue;
            }

            if (upgradeLevels[(int)UpgradeTypeEnum.Growth] > 0)
            {
                currentPermanentBonusDetail =
                    DataManagerSystem.ItemDataManager.Instance.GetPermanentBonusDetail(UpgradeTypeEnum.Growth);
                _upgradeBonusStat.growth = currentPermanentBonusDetail.bonusStructList[Mathf.Clamp(upgradeLevels[(int)UpgradeTypeEnum.Growth] - 1, 0, currentPermanentBonusDetail.bonusStructList.Length - 1)].bonusValue;
            }

            if (upgradeLevels[(int)UpgradeTypeEnum.Defense] > 0)
            {
                currentPermanentBonusDetail =
                    DataManagerSystem.ItemDataManager.Instance.GetPermanentBonusDetail(UpgradeTypeEnum.Defense);
                _upgradeBonusStat.defense = currentPermanentBonusDetail.bonusStructList[Mathf.Clamp(upgradeLevels[(int)UpgradeTypeEnum.Defense] - 1, 0, currentPermanentBonusDetail.bonusStructList.Length - 1)].bonusValue;
            }
            
            if (upgradeLevels[(int)UpgradeTypeEnum.Damage] > 0)
            {
                currentPermanentBonusDetail =
                    DataManagerSystem.ItemDataManager.Instance.GetPermanentBonusDetail(UpgradeTypeEnum.Damage);
                _upgradeBonusStat.damage = currentPermanentBonusDetail.bonusStructList[Mathf.Clamp(upgradeLevels[(int)UpgradeTypeEnum.Damage] - 1, 0, currentPermanentBonusDetail.bonusStructList.Length - 1)].bonusValue;
            }
            
            if (upgradeLevels[(int)UpgradeTypeEnum.DropRate] > 0)
            {
                currentPermanentBonusDetail =
                    DataManagerSystem.ItemDataManager.Instance.GetPermanentBonusDetail(UpgradeTypeEnum.DropRate);
                _upgradeBonusStat.dropRate = currentPermanentBonusDetail.bonusStructList[Mathf.Clamp(upgradeLevels[(int)UpgradeTypeEnum.DropRate] - 1, 0, currentPermanentBonusDetail.bonusStructList.Length - 1)].bonusValue;
            }
            
            if (upgradeLevels[(int)UpgradeTypeEnum.Reroll] > 0)
            {
                currentPermanentBonusDetail =
                    DataManagerSystem.ItemDataManager.Instance.GetPermanentBonusDetail(UpgradeTypeEnum.Reroll);
                // Reroll does not feed a stat layer. It writes the truncated table value straight
                // into the global RerollCount.
                Utilities.ConstantData.RerollCount = (int)currentPermanentBonusDetail.bonusStructList[Mathf.Clamp(upgradeLevels[(int)UpgradeTypeEnum.Reroll] - 1, 0, currentPermanentBonusDetail.bonusStructList.Length - 1)].bonusValue;
            }

            // Weapon, magic and cooldown upgrades go into separate float fields that the
            // GetCurrentBonus* getters read, not into _sumStat.
            if (upgradeLevels[(int)UpgradeTypeEnum.WeaponDamage] > 0)
            {
                currentPermanentBonusDetail =
                    DataManagerSystem.ItemDataManager.Instance.GetPermanentBonusDetail(UpgradeTypeEnum.WeaponDamage);
                _upgradeWeaponDamageBonusStat = currentPermanentBonusDetail.bonusStructList[Mathf.Clamp(upgradeLevels[(int)UpgradeTypeEnum.WeaponDamage] - 1, 0, currentPermanentBonusDetail.bonusStructList.Length - 1)].bonusValue;
            }
            
            if (upgradeLevels[(int)UpgradeTypeEnum.MagicDamage] > 0)
            {
                currentPermanentBonusDetail =
                    DataManagerSystem.ItemDataManager.Instance.GetPermanentBonusDetail(UpgradeTypeEnum.MagicDamage);
                _upgradeMagicDamageBonusStat = currentPermanentBonusDetail.bonusStructList[Mathf.Clamp(upgradeLevels[(int)UpgradeTypeEnum.MagicDamage] - 1, 0, currentPermanentBonusDetail.bonusStructList.Length - 1)].bonusValue;
            }
            
            if (upgradeLevels[(int)UpgradeTypeEnum.Cooldown] > 0)
            {
                currentPermanentBonusDetail =
                    DataManagerSystem.ItemDataManager.Instance.GetPermanentBonusDetail(UpgradeTypeEnum.Cooldown);
                _upgradeCooldownBonusStat = currentPermanentBonusDetail.bonusStructList[Mathf.Clamp(upgradeLevels[(int)UpgradeTypeEnum.Cooldown] - 1, 0, currentPermanentBonusDetail.bonusStructList.Length - 1)].bonusValue;
            }
        }

        public void UpdateSkillStat(SkillSystem.SkillTypeEnum skillTypeEnum)
        {
            playerSkillController.UpdateSkillAttribute(skillTypeEnum);
        }

        /// <summary>
        /// Adds each field into the debug layer but does not call UpdateSumStat. The getters only
        /// show the change after the next UpdateSumStat or UpdateAllStat.
        /// </summary>
        public void AddMainStat(EntitySystem.PlayerMainStatStruct mainStatStruct)
        {
            _debugBonusStat.damage += mainStatStruct.damage;
            _debugBonusStat.defense += mainStatStruct.defense;
            _debugBonusStat.growth += mainStatStruct.growth;
            _debugBonusStat.health += mainStatStruct.health;
            _debugBonusStat.moveSpeed += mainStatStruct.moveSpeed;
            _debugBonusStat.criticalRate += mainStatStruct.criticalRate;
            _debugBonusStat.criticalPower += mainStatStruct.criticalPower;
            _debugBonusStat.dropRate += mainStatStruct.dropRate;
        }

        public void UpdateSumStat()
        {
            // Buffs are first added into a fresh struct, using a copy of the list for the loop,
            // and then that struct joins the other layers.
            EntitySystem.PlayerMainStatStruct buffStat = new EntitySystem.PlayerMainStatStruct();

            foreach (var eachBuff in new List<EntitySystem.PlayerMainStatStruct>(_buffStatList))
            {
                buffStat += eachBuff;
            }
            
            _sumStat = mainStat + _upgradeBonusStat + _characterBonusStat + _itemBonusStat + _debugBonusStat + buffStat + _burstBonusStat;
            // The flat temporary bonuses are added after the layer sum. For example, a summed
            // damage of 12 with damageBonusValue 3 gives 15. A change to max health here does not
            // change current HP.
            _sumStat.damage += _temporaryBonusStat.damageBonusValue;
            _sumStat.defense += _temporaryBonusStat.defenseBonusValue;
            _sumStat.health += _temporaryBonusStat.flatMaxHpBonusValue;
        }

        /// <summary>
        /// Random.Range with int bounds excludes the upper bound, so one buff is picked from 0 to
        /// Length - 1. An empty array yields 0 and the lookup throws.
        /// </summary>
        public void AddBuffStat(FactorySystem.PlayerStatBuff[] playerStatBuff)
        {
            int randomIndex = Random.Range(0, playerStatBuff.Length);
            var randomBuff = playerStatBuff[randomIndex].buffStat;
            _buffStatList.Add(randomBuff);

            UpdateSumStat();
            // An empty delayed call serves as the timer. Its stored id lets ResetVariable cancel
            // it, and the completion handler added below removes this buff by value.
            var currentLeanTweenId = LeanTween.delayedCall(playerStatBuff[randomIndex].duration, () => { }).id;
            _buffStatLeanTweenList.Add(currentLeanTweenId);
            
            LeanTween.descr(currentLeanTweenId).setOnComplete(() =>
            {
                _buffStatList.Remove(randomBuff);
                _buffStatLeanTweenList.Remove(currentLeanTweenId);
                UpdateSumStat();
            });
        }

        public void SetCurrentHealth(float targetHealth)
        {
            // The caller decides the value; it is not clamped to max health.
            _currentHp = targetHealth;
        }

        public float GetCurrentHealth()
        {
            return _currentHp;
        }
        
        public float GetCurrentMaxHealth()
        {
            return _sumStat.health;
        }
        
        public float GetCurrentMoveSpeed()
        {
            // For example, summed move speed 5 with _speedValue 0.5 returns 2.5.
            return (_sumStat.moveSpeed * _speedValue);
        }

        public void SetSpeedValue(float speedValue)
        {
            _speedValue = speedValue;
        }
        
        public float GetCurrentDefense()
        {
            return _sumStat.defense;
        }
        
        public float GetCurrentGrowth()
        {
            return _sumStat.growth;
        }
        
        public float GetCurrentPlayerDamage()
        {
            return _sumStat.damage;
        }
        
        public float GetCurrentCriticalRate()
        {
            return _sumStat.criticalRate;
        }
        
        public float GetCurrentCriticalPower()
        {
            return _sumStat.criticalPower;
        }

        public float GetCurrentDropRate()
        {
            return _sumStat.dropRate;
        }
        
        public float GetCurrentBonusCooldown()
        {
            // Adds the character and upgrade fractions, for example 0.1 + 0.05 returns 0.15.
            return _characterCooldownBonusStat + _upgradeCooldownBonusStat;
        }
        
        public float GetCurrentBonusWeaponDamage()
        {
            return _characterWeaponDamageBonusStat + _upgradeWeaponDamageBonusStat;
        }

        public float GetCurrentBonusMagicDamage()
        {
            return _characterMagicDamageBonusStat + _upgradeMagicDamageBonusStat;
        }

        public void TrySkillAttack()
        {
            playerSkillController.TrySkillAttack();
        }

        public bool HandleManaShieldPreventDamage()
        {
            return playerSkillController.HandleManaShieldPreventDamage();
        }

        public bool HandleDarkVilePreventDamage()
        {
            return playerSkillController.HandleDarkVilePreventDamage();
        }
        
        public TemporaryBonusStruct GetTemporaryBonusStats()
        {
            return _temporaryBonusStat;
        }

        public void DisableResurrect()
        {
            // Zeroing the percentage turns off revive until UpdateTemporaryBonusStat reads a
            // nonzero level again.
            _temporaryBonusStat.reviveHealthPercentage = 0;
        }
        
        private void AddKillEnemiesAttackBoost()
        {
            // The roll is a float from 0 to 100, and the boost fires when the roll is below the
            // chance. A chance of 25 triggers on about a quarter of kills, and a chance of 0 never
            // triggers.
            var chancePercent = _temporaryBonusStat.increaseDamageOnKillChancePercentValue;
            var randomChance = Random.Range(0, 100.0f);
            if (randomChance < chancePercent)
            {
                var duration = _temporaryBonusStat.increaseDamageOnKillDurationValue;
                // If no boost timer is live, the damage entry is added to the buffs. If one is
                // live, only its timer is cancelled, so the entry stays once and repeated kills
                // extend the boost instead of stacking it.
                if (LeanTween.descr(_temporaryBonusOnKillLeanTweenId) == null)
                {
                    _temporaryBonusOnKillStat.damage =
                        _temporaryBonusStat.increaseDamageOnKillPercentValue;
                    _buffStatList.Add(_temporaryBonusOnKillStat);
                    UpdateSumStat();
                }
                else
                {
                    Utilities.LeanTweenHelper.CheckAndCancelLeanTween(_temporaryBonusOnKillLeanTweenId);
                }
                
                // A new full-length timer is set on every successful roll. When it ends, it
                // removes the entry and refreshes the sum.
                _temporaryBonusOnKillLeanTweenId = LeanTween.delayedCall(duration, () =>
                {
                    _buffStatList.Remove(_temporaryBonusOnKillStat);
                    UpdateSumStat();
                }).id;
            }
        }
        
        public bool IsBurstAvailable()
        {
            return _currentBurstGauge >=  Utilities.Globals.MaxBurstGauge;
        }

        public void StartBurstGauge()
        {
            InCreasedBurstGauge();
        }

        private void InCreasedBurstGauge()
        {
            // The tick delay shrinks with the recharge bonus. For example, a base delay of 1 s
            // with a bonus of 0.2 gives 0.8 s between ticks.
            var delayTime =
                Utilities.Globals.BurstGaugeDelay *
                (1 - _temporaryBonusStat.ultimateRechargeRateBonusValue);

            _burstGaugeLeanTweenId = LeanTween.delayedCall(delayTime, OnBurstGaugeIncreased).id;
        }

        /// <summary>
        /// Each tick adds gauge and sets the UI bar to the filled fraction, clamped to 0..1, so a
        /// gauge of 150 out of 100 shows full. The method then either shows the ultimate tutorial
        /// and stops, or schedules the next tick, so ticks repeat until the gauge is full.
        /// </summary>
        private void OnBurstGaugeIncreased()
        {
            _currentBurstGauge += Utilities.Globals.BurstGaugePerSecond;
            float fillValue = _currentBurstGauge / Utilities.Globals.MaxBurstGauge;
            fillValue = Mathf.Clamp(fillValue, 0, 1f);
            MenuSystem.UIController.instance.SetBurstBar(fillValue);
            if (IsBurstAvailable())
            {
                MenuSystem.UIController.instance.ShowTutorial(TutorialEnum.Ultimate, false);
            }
            else
            {
                InCreasedBurstGauge();
            }
        }

        private void InCreasedBurstGaugeFromKillingMonster()
        {
            // Kill gauge is added only while the gauge is not full, but it can overshoot the
            // maximum, for example 95 + 10 = 105. The bar is not updated here; it catches up on
            // the next timed tick.
            if (IsBurstAvailable()) return;
            _currentBurstGauge += Utilities.Globals.BurstGaugePerEnemyKilled;
        }

        /// <summary>
        /// With a full gauge, this empties the gauge and bar, closes the tutorial, cancels any
        /// pending tick and starts the burst. Otherwise it plays the cannot-boost sound and stops.
        /// </summary>
        public void CheckBurstGauge()
        {
            if (!IsBurstAvailable())
            {
                AudioSystem.AudioController.Instance.PlayOneShotSfx(Utilities.Globals.SfxPlayerCannotBoost, Utilities.ConstantData.player.transform);
                return;
            }
            
            _currentBurstGauge = 0;
            MenuSystem.UIController.instance.SetBurstBar(0);
            MenuSystem.UIController.instance.CloseTutorial(TutorialEnum.Ultimate);
            StopBurstGauge();
            ActiveBurst();
        }
        
        /// <summary>
        /// The active flag is set before HandleBust, because HandleBust and OnAdventurerHealing
        /// return early without it. UpdateSumStat runs after HandleBust so the new burst layer
        /// counts.
        /// </summary>
        private void ActiveBurst()
        {
            _isBurstActive = true;
            Utilities.ConstantData.CurrentBurstCount += 1;
            
            AchievementSystem.AchievementHelper.CheckUseBurst();
            burstParticleController.SetActiveParticle(true);
            HandleBust();
            UpdateSumStat();

            // When the burst duration ends, the burst effects are cleared and the gauge tick chain
            // starts again from the emptied gauge.
            _burstDurationLeanTweenId = LeanTween.delayedCall(Utilities.Globals.BurstDuration, () =>
            {
                ResetBurst();
                StartBurstGauge();
            }).id;
            
            AudioSystem.AudioController.Instance.PlayOneShotSfx(Utilities.Globals.SfxPlayerBoost, Utilities.ConstantData.player.transform);
        }

        /// <summary>
        /// Runs at the end of a burst and from ResetVariable. It cancels the duration timer and the
        /// adventurer healing timer, turns off invincibility and dodge, and clears the burst stat
        /// layer before re-summing.
        /// </summary>
        public void ResetBurst()
        {
            Utilities.LeanTweenHelper.CheckAndCancelLeanTween(_burstDurationLeanTweenId);
            Utilities.LeanTweenHelper.CheckAndCancelLeanTween(_burstLeanTweenId);
            _isBurstActive = false;
            
            if (Utilities.ConstantData.CharacterEnum == PlayerCharacterEnum.Mage)
            {
                mageBurstController.ResetVariable();
            }
            if (Utilities.ConstantData.CharacterEnum == PlayerCharacterEnum.Sage)
            {
                sageBurstController.ResetVariable();
            }

            Utilities.ConstantData.IsPlayerInvincible = false;
            Utilities.ConstantData.PlayerDodgeRate = 0;
            _burstBonusStat = new EntitySystem.PlayerMainStatStruct();
            UpdateSumStat();
            burstParticleController.Reset();
        }

        /// <summary>
        /// Adventurer and Hunter write the burst stat layer. Knight, Mage and Sage keep the layer
        /// ResetBurst left and act through other systems: invincibility, a one-time stun, or their
        /// burst controllers.
        /// </summary>
        private void HandleBust()
        {
            if (!_isBurstActive) return;

            var currentCharacter = Utilities.ConstantData.CharacterEnum;
            
            switch (currentCharacter)
            {
                case PlayerCharacterEnum.Adventurer:
                    _burstBonusStat = new EntitySystem.PlayerMainStatStruct
                    {
                        moveSpeed = Utilities.Globals.BurstAdventurerBonusPercentMoveSpeed / 100f
                    };
                    OnAdventurerHealing();
                    break;
                
                case PlayerCharacterEnum.Hunter:
                    _burstBonusStat = new EntitySystem.PlayerMainStatStruct
                    {
                        criticalRate = Utilities.Globals.BurstHunterBonusCriticalRate
                    };
                    Utilities.ConstantData.PlayerDodgeRate =
                        Utilities.Globals.BurstHunterDodgePercent;
                    break;

                case PlayerCharacterEnum.Knight:
                    // The glow needs _animationController, which SetupCurrentStat assigns and
                    // ResetVariable clears.
                    _animationController.StartGlowMaterial();
                    Utilities.ConstantData.IsPlayerInvincible = true;
                    OnKnightStun();
                    break;

                case PlayerCharacterEnum.Mage:
                    mageBurstController.ExecuteSkill();
                    break;
                
                case PlayerCharacterEnum.Sage:
                    sageBurstController.ExecuteSkill();
                    break;
            }
        }
        
        private void StopBurstGauge()
        {
            Utilities.LeanTweenHelper.CheckAndCancelLeanTween(_burstGaugeLeanTweenId);
        }

        /// <summary>
        /// Runs once per knight burst. It stuns each enemy closer than BurstKnightStunDistance to
        /// the player, using a strict less-than.
        /// </summary>
        private void OnKnightStun()
        {
            var enemyList = CombatSystem.CombatHelper.GetCurrentEnemiesList();
            Vector2 playerPosition = CombatSystem.CombatHelper.GetPlayerPositionVector2();
            
            foreach (var eachEnemy in enemyList)
            {
                if (Vector2.Distance(eachEnemy.transform.position, playerPosition) < Utilities.Globals.BurstKnightStunDistance)
                {
                    eachEnemy.GetComponent<CombatSystem.IDebuffs>().SetStun(Utilities.Globals.BurstKnightStunDuration);
                }
            }
        }

        /// <summary>
        /// Each frame this draws yellow debug lines to the enemies inside the knight stun radius,
        /// whatever the character and whether or not a burst is active.
        /// </summary>
        private void Update()
        {
            var enemyList = CombatSystem.CombatHelper.GetCurrentEnemiesList();
            Vector2 playerPosition = CombatSystem.CombatHelper.GetPlayerPositionVector2();
            
            foreach (var eachEnemy in enemyList)
            {
                if (Vector2.Distance(eachEnemy.transform.position, playerPosition) < Utilities.Globals.BurstKnightStunDistance)
                {
                    Debug.DrawLine(eachEnemy.transform.position, playerPosition, Color.yellow, Time.deltaTime);
                }
            }
        }
        
        /// <summary>
        /// Heals a fixed amount and then schedules itself again after the cooldown. The loop ends
        /// once the burst flag clears or no player exists, and ResetBurst also cancels the pending
        /// call.
        /// </summary>
        private void OnAdventurerHealing()
        {
            if (!CombatSystem.CombatHelper.GetIsHavePlayer() || !_isBurstActive) return;

            _statusController.HealthRestore(Utilities.Globals.BurstAdventurerHealingValue, true);
            _burstLeanTweenId = LeanTween.delayedCall(Utilities.Globals.BurstAdventurerHealingCoolDown, OnAdventurerHealing).id;
        }

        public void AddExpPlayer(float value)
        {
            // These helpers find PlayerStatusController on the global player object instead of
            // using _statusController, and they do nothing when there is no player.
            if (Utilities.ConstantData.player == null) return;
            Utilities.ConstantData.player.GetComponent<PlayerStatusController>().ReceiveEXP(value);
        }

        public void AddHealPlayer(float value)
        {
            if (Utilities.ConstantData.player == null) return;
            Utilities.ConstantData.player.GetComponent<PlayerStatusController>().HealthRestore(value, false);
        }

        /// <summary>
        /// Ends a run. It clears buffs and cancels their timers, the gauge tick and the on-kill
        /// boost, and zeroes every bonus layer and the gauge. Level, EXP, kill count, HP and
        /// _speedValue are left to their own setup methods.
        /// </summary>
        public void ResetVariable()
        {
            _buffStatList.Clear();

            foreach (var eachTween in _buffStatLeanTweenList)
            {
                Utilities.LeanTweenHelper.CheckAndCancelLeanTween(eachTween);
            }

            _buffStatLeanTweenList.Clear();
            
            Utilities.LeanTweenHelper.CheckAndCancelLeanTween(_burstGaugeLeanTweenId);
            Utilities.LeanTweenHelper.CheckAndCancelLeanTween(_temporaryBonusOnKillLeanTweenId);

            _statusController = null;
            _animationController = null;
            _sumStat = new EntitySystem.PlayerMainStatStruct();
            _itemBonusStat = new EntitySystem.PlayerMainStatStruct();
            _upgradeBonusStat = new EntitySystem.PlayerMainStatStruct();
            _characterBonusStat = new EntitySystem.PlayerMainStatStruct();
            _debugBonusStat = new EntitySystem.PlayerMainStatStruct();
            _temporaryBonusStat = new TemporaryBonusStruct();
            _temporaryBonusOnKillStat = new EntitySystem.PlayerMainStatStruct();
            _characterWeaponDamageBonusStat = 0;
            _characterMagicDamageBonusStat = 0;
            _characterCooldownBonusStat = 0;
            _upgradeWeaponDamageBonusStat = 0;
            _upgradeMagicDamageBonusStat = 0;
            _upgradeCooldownBonusStat = 0;

            _currentBurstGauge = 0;
            MenuSystem.UIController.instance.SetBurstBar(0);
            
            playerSkillController.ResetVariable();
            // ResetBurst comes last. Its UpdateSumStat then works on the cleared buffs and zeroed
            // layers, so _sumStat is rebuilt from mainStat with every other layer cleared.
            ResetBurst();
        }
    }
}
