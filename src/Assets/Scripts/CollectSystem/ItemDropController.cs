/*
 * Tracks every pickup it spawns (EXP gems, magnet gems, meals, resources) in one list, and every
 * chest with its direction indicator in another, so callers can ask whether a kind of drop exists,
 * pull gems to the player, or release everything on Reset. Magnet gems and chests are driven by
 * kill counters: each call raises a counter, and past a minimum the drop chance grows by a fixed
 * percent per extra kill until a roll succeeds and the counter returns to zero. DropExp adds to a
 * gem lying within one unit instead of spawning a new one. Update turns each visible indicator
 * toward its chest. Pickups stay listed until RemoveItemFromList or Reset runs.
 */
using System.Collections.Generic;
using System.Linq;
using ChestSystem;
using DataManagerSystem;
using EXPSystem;
using CameraSystem;
using CollectSystem;
using CombatSystem;
using ItemSystem;
using ItemSystem.CorruptionSystem;
using MenuSystem.BuildingHub;
using PlayerSystem;
using QFSW.MOP2;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.UI;
using Utilities;

namespace Assets.Scripts.CollectSystem
{
    public class ItemDropController : MonoBehaviour
    {
        /// <summary>
        /// Singleton set in Awake; later copies remove their own component.
        /// </summary>
        public static ItemDropController instance;

        /// <summary>
        /// Every pooled pickup spawned here. Entries leave only through RemoveItemFromList or
        /// ClearItemDrop, and the Is*Available checks and the EXP merge search scan it.
        /// </summary>
        private List<GameObject> _currentItemDropList = new List<GameObject>();
        /// <summary>
        /// Chest and indicator pairs still on the field; a non-empty list is what makes Update
        /// rotate indicators.
        /// </summary>
        private List<ChestGroupStruct> _chestGroupList = new List<ChestGroupStruct>();

        [Header("EXP Gem")]
        [SerializeField]
        private GameObject expGem;
        
        [Header("Magnet Gem")]
        [SerializeField]
        private GameObject magnetGem;
        
        [Header("Item")]
        [SerializeField]
        private GameObject meal;
        
        [Header("Resource")]
        [SerializeField]
        private GameObject resource;
	
        [Header("Chest")]
        [SerializeField]
        private GameObject chest;

        [SerializeField]
        private GameObject directionChestIndicator;
        
        /// <summary>
        /// Kills since the last chest, compared against the chest minimum in CheckSpawnChest.
        /// </summary>
        private int _currentChestKillCount;
        /// <summary>
        /// Kills since the last magnet gem; it is zeroed only when a gem actually drops.
        /// </summary>
        private int _currentMagnetGemKillCount;

        /// <summary>
        /// Reference object from ParentConstraintHelper; chest indicators are parented under its
        /// refGameObject.
        /// </summary>
        private RefStruct _refStruct;

        private void Awake()
        {
            // Destroy(this) removes only this component, and is deferred, so the duplicate still
            // runs the constraint setup below before it goes.
            if (instance != null && instance != this)
            {
                // Destroy duplicate
                Destroy(this);
            }
            else
            {
                // Set instance
                instance = this;
            }
            
            _refStruct = ParentConstraintHelper.SetupRefParentConstraint(this);
        }

        /// <summary>
        /// Adds the constraint source; Reset removes it again, so the two calls come in pairs.
        /// </summary>
        public void Setup()
        {
            ParentConstraintHelper.HandleAddSource(_refStruct.parentConstraint);
        }

        public bool IsExpAvailable()
        {
            // Scans a copy of the list and calls GetComponent on each entry, so the cost grows
            // with the number of drops.
            return _currentItemDropList.ToArray().Any(t => t.GetComponent<EXPGemController>() != null);
        }
        
        public bool IsResourceDropAvailable()
        {
            return _currentItemDropList.ToArray().Any(t => t.GetComponent<ItemResourceController>() != null);
        }
        
        public bool IsHealthPackAvailable()
        {
            return _currentItemDropList.ToArray().Any(t => t.GetComponent<ItemMealController>() != null);
        }

        public bool IsChestAvailable()
        {
            return _chestGroupList.Count > 0;
        }

        public void DropExp(ExpSize expSize, GameObject targetGameObjectPosition)
        {
            // Merges by world position: a gem already within one unit of the target absorbs the
            // new EXP.
            var availableGem = CheckDroppedExpPosition(targetGameObjectPosition.transform.position);
            if (availableGem == null)
            {
                // No nearby gem, so a pooled gem is spawned at a random point near the target.
                var exp = MasterObjectPooler.Instance.GetObject(expGem.name,
                    GetCollectablePosition(targetGameObjectPosition));
                
                exp.transform.SetParent(ConstantData.entityHolder);
                exp.GetComponent<EXPGemController>().Setup(expSize);
                AddItemToList(exp);
            }
            else
            {
                // The existing gem grows by expSize and no new object or list entry is made.
                availableGem.AddAmount(expSize);
            }
        }

        public void DropMagnetGem(GameObject targetGameObjectPosition)
        {
            // The counter rises on every call, even when no gem drops.
            _currentMagnetGemKillCount++;

            if (_currentMagnetGemKillCount < Globals.EnemyCountMagnetGemDropMinimum)
            {
                return;
            }

            // Example: with a minimum of 10 and 5 percent per kill, the 14th kill gives (14 - 10)
            // * 5 = 20, so a gem drops when the 0 to 100 roll is at most 20; at exactly the
            // minimum the percent is 0.
            var moreEnemy = _currentMagnetGemKillCount - Globals.EnemyCountMagnetGemDropMinimum;
            var percent = moreEnemy * Globals.PercentDropMagnetGemPerEnemyKilled;
            var result = Random.Range(0f, 100f);

            if (percent < result)
            {
                return;
            }
            
            var magnet = MasterObjectPooler.Instance.GetObject(magnetGem.name,
                GetCollectablePosition(targetGameObjectPosition));
            
            magnet.transform.SetParent(ConstantData.entityHolder);
            
            AddItemToList(magnet);

            // Reset only after a successful drop, so the chance keeps climbing until one lands.
            _currentMagnetGemKillCount = 0;
        }

        /// <summary>
        /// Returns the nearest EXP gem strictly closer than one unit in 2D, or null. Other pickup
        /// kinds are skipped.
        /// </summary>
        private EXPGemController CheckDroppedExpPosition(Vector2 targetPosition)
        {
            EXPGemController selectedExpGemController = null;

            foreach (var gameObjectList in _currentItemDropList)
            {
                var expGemController = gameObjectList.GetComponent<EXPGemController>();
                
                if (expGemController == null)
                {
                    continue;
                }

                if (!(Vector2.Distance(expGemController.transform.position, targetPosition) < 1))
                {
                    continue;
                }

                if (selectedExpGemController == null)
                {
                    selectedExpGemController = expGemController;
                }
                else if (Vector2.Distance(expGemController.transform.position, targetPosition) <
                         Vector2.Distance(selectedExpGemController.transform.position, targetPosition))
                {
                    selectedExpGemController = expGemController;
                }
            }

            return selectedExpGemController;
        }

        /// <summary>
        /// Returns true only when a meal was spawned.
        /// </summary>
        public bool SpawnMeal(MealSize mealSize, float dropChance, GameObject targetGameObjectPosition)
        {
            // Healing Item Correction
            var isHealingItemCorrected = ItemDataManager.Instance.GetCorruptionDetail(CorruptionTypeEnum.HealingItemDropRate)
                                             .GetCurrentCorruptionValue() / 100;
            // Chance is (dropChance + player drop rate) * (1 - fraction). Example: 10 + 5 with a
            // 0.2 fraction gives 12, so rolls up to 12 spawn.
            var checkDropSpawn = Random.Range(0f, 100f) <= (
                (dropChance + PlayerDataManager.Instance.GetCurrentDropRate()) * (1 - isHealingItemCorrected));
            if (!checkDropSpawn)
            {
                return false; // Don't Spawn
            }

            var meals = MasterObjectPooler.Instance.GetObject(meal.name,
                GetCollectablePosition(targetGameObjectPosition)
            );
            
            meals.transform.SetParent(ConstantData.entityHolder);
            meals.GetComponent<ItemMealController>().Setup(mealSize);
            
            AddItemToList(meals);
            return true;
        }

        /// <summary>
        /// Rolls each entry on its own, so one call can spawn several resource pickups or none.
        /// </summary>
        public void SpawnMaterial(ResourceDropAttribute[] resourceDrop, GameObject targetGameObjectPosition)
        {
            if (resourceDrop.Length == 0)
            {
                return;
            }

            for (var i = 0; i < resourceDrop.Length; i++)
            {
                var itemDataManager = ItemDataManager.Instance;

                // The int overload of Random.Range gives 0 to 99. Example: DropChance 30 with a
                // scale of 1 spawns on rolls 0 to 30, which is 31 of 100 outcomes; the corruption
                // reward raises the threshold by 1 + reward / 100.
                if (UnityEngine.Random.Range(0, 100) > resourceDrop[i].DropChance *
                    (1 + itemDataManager.GetCorruptionReward().GetCurrentReward() / 100))
                {
                    continue;
                }

                var materials = MasterObjectPooler.Instance.GetObject(resource.name,
                    GetCollectablePosition(targetGameObjectPosition)
                );
                materials.transform.SetParent(ConstantData.entityHolder);
                materials.GetComponent<ItemResourceController>().Setup(resourceDrop[i].ResourceType, resourceDrop[i].Amount);
                AddItemToList(materials);
            }
        }

        /// <summary>
        /// Random point within 0.5 of the target's localPosition, not its world position.
        /// </summary>
        private Vector2 GetCollectablePosition(GameObject targetGameObjectPosition)
        {
            return CombatHelper.RandomDropPositionAroundTarget(targetGameObjectPosition.transform.localPosition, 0.5f);
        }

        public void CheckSpawnChest()
        {
            _currentChestKillCount++;

            var itemDataManager = ItemDataManager.Instance;
            // The chest corruption value, truncated to int, raises the number of kills needed.
            var enemyCountCorrection = (int)itemDataManager.GetCorruptionDetail(CorruptionTypeEnum.ChestDropRate)
                .GetCurrentCorruptionValue();

            if (_currentChestKillCount < Globals.EnemyCountChestDropMinimum + enemyCountCorrection) // Not Enough Kills
            {
                return;
            }

            // The percent starts from the base minimum, not the corrected one. Example: minimum
            // 10, correction 5 and 4 percent per kill give no chest before kill 15, then 20
            // percent at kill 15.
            var percent = (_currentChestKillCount - Globals.EnemyCountChestDropMinimum) * Globals.PercentDropChestPerEnemyKilled;
            var result = Random.Range(0f, 100f);

            if (percent < result)
            {
                return;
            }
            
            _currentChestKillCount = 0;
            SpawnChest();
        }

        /// <summary>
        /// Can also be called directly, bypassing the kill roll; it zeroes the kill counter too.
        /// </summary>
        public void SpawnChest()
        {
            var chestGameObject = MasterObjectPooler.Instance.GetObject(chest.name);
            chestGameObject.transform.SetParent(ConstantData.entityHolder);

            // Random point around the camera centre within maxSpawnRadius, moved inside the play
            // bounds by BoundHelper.
            var spawnPosition =
                BoundHelper.GetInBoundPosition(
                    CameraController.Instance.GetRandomPositionAroundCameraCenter(ConstantData.maxSpawnRadius,
                        ConstantData.maxSpawnRadius));
            chestGameObject.transform.position = spawnPosition;

            var directionIndicator = MasterObjectPooler.Instance.GetObject(directionChestIndicator.name);
            // The indicator sits at local zero under the reference object, so it moves with that
            // object and only its rotation is set per frame.
            directionIndicator.transform.SetParent(_refStruct.refGameObject.transform);
            directionIndicator.transform.localPosition = Vector3.zero;
            
            ChestGroupStruct chestGroup = new ChestGroupStruct
            {
                chestGameObject = chestGameObject,
                indicatorGameObject = directionIndicator
            };
            
            // The chest receives the same group value that OnGetChest later looks up in the list.
            chestGameObject.GetComponent<ChestController>().Setup(chestGroup);

            OnDropChest(chestGroup);
            _currentChestKillCount=0;
        }

        private void AddItemToList(GameObject targetItem)
        {
            _currentItemDropList.Add(targetItem);
        }

        /// <summary>
        /// Removes the first matching entry; an item that is not listed is ignored.
        /// </summary>
        public void RemoveItemFromList(GameObject targetItem)
        {
            _currentItemDropList.Remove(targetItem);
        }

        public void PullAllGems()
        {
            SingletonMonoBehaviour<AudioSystem.AudioController>.Instance.PlayOneShotSfx(Globals.SfxPlayerGetExp, ConstantData.player.transform);
            
            // Iterates over a copy so the drop list can change during the loop. Gems inside the
            // widened camera area fly to the player; gems outside grant EXP at once, and that
            // branch is skipped when there is no player. Non-gem items are left alone.
            foreach (var gameObject in new List<GameObject>(_currentItemDropList))
            {
                if (CameraController.Instance.IsInsideCamera(gameObject,
                        Globals.CameraExtendsPullX,
                        Globals.CameraExtendsPullY))
                {
                    gameObject.GetComponent<EXPGemController>()?.StartFollowPlayer();
                }
                else if (ConstantData.player != null)
                {
                    var playerStatusController = ConstantData.player.GetComponent<PlayerStatusController>();
                    
                    gameObject.GetComponent<EXPGemController>()?.PlayerReceiveExp(playerStatusController);
                }
            }
        }

        private void Update()
        {
            if (!IsChestAvailable())
            {
                return;
            }

            HandleIndicatorRotation();
        }

        private void HandleIndicatorRotation()
        {
            foreach (var chestGroup in _chestGroupList)
            {
                var isInArenaSafeZone = BoundHelper.GetIsInArenaSafeZone(chestGroup.chestGameObject.transform.position);
                // The indicator shows when no boss is alive, or when a boss is alive and the chest
                // is inside the arena safe zone. Hidden indicators are not rotated.
                chestGroup.indicatorGameObject.SetActive(
                    !ConstantData.IsBossAlive ||
                    (ConstantData.IsBossAlive && isInArenaSafeZone));

                if (!chestGroup.indicatorGameObject.activeSelf)
                {
                    continue;
                }

                var targetRotation = CombatHelper.GetRotationToTarget(chestGroup.indicatorGameObject.transform.position,
                    chestGroup.chestGameObject.transform.position);
                chestGroup.indicatorGameObject.transform.rotation = targetRotation;
            }
        }

        /// <summary>
        /// Stops the same group from being listed twice.
        /// </summary>
        private void OnDropChest(ChestGroupStruct chest)
        {
            if (_chestGroupList.Contains(chest))
            {
                return;
            }

            _chestGroupList.Add(chest);
        }

        /// <summary>
        /// Unknown groups are ignored. Only the indicator is released here; the chest object itself
        /// is not.
        /// </summary>
        public void OnGetChest(ChestGroupStruct chest)
        {
            if (!_chestGroupList.Contains(chest))
            {
                return;
            }

            chest.indicatorGameObject.GetComponent<PoolableMonoBehaviour>().Release();
            _chestGroupList.Remove(chest);
        }

        /// <summary>
        /// Returns every tracked pickup to the pool before emptying the list.
        /// </summary>
        private void ClearItemDrop()
        {
            for (var i = 0; i < _currentItemDropList.Count; i++)
            {
                _currentItemDropList[i].GetComponent<PoolableMonoBehaviour>().Release();
            }
            _currentItemDropList.Clear();
        }

        /// <summary>
        /// Releases both the chest and its indicator for each group.
        /// </summary>
        private void ClearChestList()
        {
            foreach (var chestGroup in _chestGroupList)
            {
                chestGroup.chestGameObject.GetComponent<PoolableMonoBehaviour>().Release();
                chestGroup.indicatorGameObject.GetComponent<PoolableMonoBehaviour>().Release();
            }
            _chestGroupList.Clear();
        }

        /// <summary>
        /// Removes the constraint source added in Setup, clears all drops and chests, and zeroes
        /// both kill counters.
        /// </summary>
        public void Reset()
        {
            ParentConstraintHelper.HandleRemoveSource(_refStruct.parentConstraint);

            ClearItemDrop();
            ClearChestList();
            _currentChestKillCount = 0;
            _currentMagnetGemKillCount = 0;
        }

    }
}
