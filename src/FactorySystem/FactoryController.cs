/*
 * Spawns and tracks everything in a stage: the player, interact structures, scheduled enemies,
 * hoards and random area-damage events. SetupGameState and Setup inject the collaborators, and
 * SetupList picks the spawn sequence asset for ConstantData.StageIndex and builds the per-type
 * lists; SetupSpawn must run after that. HandleCheckSpawnTimer is then called on each spawn check
 * and compares ConstantData.checkSpawnTimer with the schedule entries in that asset. Enemies
 * spawned by type, bullets and event objects are kept in lists that answer the nearest-enemy
 * queries. The same lists let OnTearDown release them, and it also cancels LeanTween callbacks
 * that are still pending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Utilities;
using Random = UnityEngine.Random;
using GameStateSystem;
using PlayerSystem;
using AudioSystem;
using CameraSystem;
using CombatSystem;
using DataManagerSystem;
using EnemiesSystem;
using EnemiesSystem.Boss;
using ItemSystem;
using ItemSystem.CorruptionSystem;
using MapSystem;
using MenuSystem;
using QFSW.MOP2;
using SkillSystem;
using SpawnEventSystem;
using TimeSystem;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace FactorySystem {
    /// <summary>
    /// Kept in the static instance field; a second copy destroys only its own component in Awake,
    /// not its GameObject.
    /// </summary>
    public class FactoryController : MonoBehaviour {
        /// <summary>
        /// Holds one entry per structure to place: a detail with count 3 appears three times, so
        /// index i in SpawnStructure stands for exactly one structure.
        /// </summary>
        private List<InteractStructureDetail> _structureDetailList = new List<InteractStructureDetail>();
        /// <summary>
        /// Every EnemyEntityEnum value, used as the key set so each enemy type has a list before
        /// anything spawns.
        /// </summary>
        private List<EnemyEntityEnum> _enemyEntityEnumList = EnumHelper.CreateListFromEnum<EnemyEntityEnum>();
        private List<PoolableMonoBehaviour> _bulletInstantiated = new List<PoolableMonoBehaviour>();
        /// <summary>
        /// Hoards, area indicators and area effects started by events, released together in
        /// ClearEvent.
        /// </summary>
        private List<PoolableMonoBehaviour> _eventInstantiated = new List<PoolableMonoBehaviour>();
        /// <summary>
        /// Enemies currently tracked, per type; InstantiateEnemy reads these counts to top a type
        /// up to a target number.
        /// </summary>
        private Dictionary<EnemyEntityEnum, List<GameObject>> _enemyEntityInstantiatedDictionary = new Dictionary<EnemyEntityEnum, List<GameObject>>();
        /// <summary>
        /// Ids of pending area-damage rounds; each round's callback dequeues one entry when it
        /// runs, and ResetVariable cancels whatever is still queued.
        /// </summary>
        private Queue<int> _randomDamageGroupLeanTweenIdList = new Queue<int>();
        /// <summary>
        /// Ids of pending area-effect spawns, one per area, handled the same way as the round
        /// queue.
        /// </summary>
        private Queue<int> _randomDamageLeanTweenIdList = new Queue<int>();

        private TimeCounter _timeCounter;
        private GameStateController _gameStateController;
        private GamePlayStateController _gamePlayStateController;
        private MapGenerator _mapGenerator;

        public static FactoryController instance;

        [Header("Factory")]
        [SerializeField] private GameObject entityHolder;
        [SerializeField] private GameObject baseEnemyPrefab;

        [SerializeField]
        private SpawnEnemySequenceScripableObject[] spawnEnemySequenceScripableObjectList;

        [Header("Event")]
        [SerializeField] private GameObject hoardPrefab;
        [SerializeField] private float hoardSpeed;
        /// <summary>
        /// Used as both minimum and maximum radius, so a hoard always appears at exactly this
        /// distance from the player.
        /// </summary>
        [SerializeField] private float hoardDistant;
        [SerializeField] private float hoardDuration;
        /// <summary>
        /// Per-axis lower bound of the random local offset given to each hoard member; maxDistance
        /// is the upper bound.
        /// </summary>
        [SerializeField] private Vector2 minDistance;
        [SerializeField] private Vector2 maxDistance;

        [Space]
        [SerializeField] private GameObject randomAreaDamageIndicatorPrefab;
        /// <summary>
        /// Multiplies the indicator's current local scale per axis each time one is spawned.
        /// </summary>
        [SerializeField] private Vector2 indicatorScale;
        /// <summary>
        /// x is the minimum and y the maximum radius around the player for area-damage positions.
        /// </summary>
        [SerializeField] private Vector2 randomAreaDamageDistant;
        /// <summary>
        /// Subtracted from delayBeforeSpawn, so the damage object appears this many seconds before
        /// the indicator's own timer ends.
        /// </summary>
        [SerializeField] private float offsetPrefabTime;

        [Header("Debugging")]
        [SerializeField] private int sequenceIndex;

        [Header("Interact Structure")]
        [SerializeField] private GameObject structurePrefab;
        [SerializeField] private float minStructureDistance;
        [SerializeField] private float maxStructureDistance;
        /// <summary>
        /// Angular step in degrees between structure slots; 360 / minAngle slots exist, for example
        /// 30 gives 12 slots.
        /// </summary>
        [SerializeField] private float minAngle;

        private GameObject _playerEntityInstantiated;

        /// <summary>
        /// Id of the delayed boss arena setup, kept so ResetVariable can cancel it.
        /// </summary>
        private int _currentSequenceDelayLeanTweenId;

        /// <summary>
        /// Last checkSpawnTimer value at which an interval-zero pattern spawned; it stops a repeat
        /// within the same tick.
        /// </summary>
        private int _lastTimer;

        private bool isNotSpawnEnemy;

        private SpawnEnemySequenceScripableObject _currentSpawnEnemySequenceScripableObject;

        /// <summary>
        /// The entity holder and stage index are written to ConstantData here, before any setup
        /// method reads them.
        /// </summary>
        private void Awake() {
            if (instance != null && instance != this) {
                Destroy(this);
            } else {
                instance = this;
            }

            ConstantData.entityHolder = entityHolder.transform;

            ConstantData.StageIndex = sequenceIndex;
        }

        /// <summary>
        /// These controllers must be set before ToggleIsNotSpawnEnemy, a boss spawn, OnBossDead or
        /// GoToGameOverState run, since all of them call into these controllers.
        /// </summary>
        public void SetupGameState(GameStateController gameStateController, GamePlayStateController gamePlayStateController) {
            _gameStateController = gameStateController;
            _gamePlayStateController = gamePlayStateController;
        }

        /// <summary>
        /// The map generator builds and clears the boss arena and serves stage data; the time
        /// counter backs SetTimer.
        /// </summary>
        public void Setup(MapGenerator mapGenerator, TimeCounter timeCounter) {
            _mapGenerator = mapGenerator;
            _timeCounter = timeCounter;
        }

        /// <summary>
        /// Clears first because Dictionary.Add throws on a duplicate key. It then gives every type
        /// an empty list so the lookups in InstantiateEnemy and HandleSpawnEnemy never miss.
        /// </summary>
        private void SetupEnemyLists() {
            _enemyEntityInstantiatedDictionary.Clear();

            foreach (var enemyEntityEnum in _enemyEntityEnumList) {
                _enemyEntityInstantiatedDictionary.Add(enemyEntityEnum, new List<GameObject>());
            }
        }

        /// <summary>
        /// Expands counts into single entries: details A with count 2 and B with count 1 give [A,
        /// A, B].
        /// </summary>
        private void SetupInteractStructureList() {
            _structureDetailList.Clear();

            foreach (var structureDetail in _currentSpawnEnemySequenceScripableObject.structureDetailList) {
                for (int i = 0; i < structureDetail.count; i++) {
                    _structureDetailList.Add(structureDetail);
                }
            }
        }

        /// <summary>
        /// Must run before SetupSpawn and any spawn check, which all read the chosen asset; a
        /// StageIndex past the array end throws.
        /// </summary>
        public void SetupList() {
            _currentSpawnEnemySequenceScripableObject = spawnEnemySequenceScripableObjectList[ConstantData.StageIndex];

            SetupEnemyLists();
            SetupInteractStructureList();
        }

        /// <summary>
        /// The player is placed first; SpawnStructure then lays structures out around the player
        /// position it reads.
        /// </summary>
        public void SetupSpawn() {
            InstantiatePlayer(PlayerDataManager.Instance.GetPlayerPrefab(), entityHolder.transform);
            SpawnStructure();
        }

        /// <summary>
        /// One random distance is drawn for all structures, so they sit on a single circle around
        /// the player, each at its own angle slot. Sine gives x and cosine gives y, so slot 0
        /// points along +y and angles grow clockwise. With minAngle 45 there are 8 slots, and slot
        /// index 2 is 90 degrees, which is (player.x + d, player.y). The list from RandomHelper is
        /// indexed up to totalStructure, so it must hold that many values.
        /// </summary>
        private void SpawnStructure() {
            int totalStructure = _structureDetailList.Count;
            // The cast truncates: minAngle 50 gives 7.2, which becomes 7 slots.
            int totalAngle = (int) (360 / minAngle);
            List<int> randomAngleIndexList = RandomHelper.GetRandomIntList(0, totalAngle, totalStructure);
            float randomDistance = Random.Range(minStructureDistance, maxStructureDistance);
            Vector2 playerPosition = CombatHelper.GetPlayerPositionVector2();

            for (int i = 0; i < totalStructure; i++) {
                Vector2 spawnPosition = Vector2.zero;
                spawnPosition.x = playerPosition.x + randomDistance * Mathf.Sin(randomAngleIndexList[i] * minAngle * Mathf.Deg2Rad);
                spawnPosition.y = playerPosition.y + randomDistance * Mathf.Cos(randomAngleIndexList[i] * minAngle * Mathf.Deg2Rad);

                var structure = MasterObjectPoolerHelper.GetNewObject(structurePrefab.name, spawnPosition);
                structure.GetComponent<InteractStructureController>().Setup(_structureDetailList[i]);
            }
        }

        public void SpawnNewStructure(InteractStructureDetail interactStructureDetail) {
            // Picks one point in the structure distance ring around the player, then moves it into
            // bounds through BoundHelper.
            Vector2 inBoundPosition = BoundHelper.GetInBoundPosition(CombatHelper.GetRandomPositionAroundPlayer(1, minStructureDistance, maxStructureDistance)[0]);
            var structure = MasterObjectPoolerHelper.GetNewObject(structurePrefab.name, inBoundPosition);
            structure.GetComponent<InteractStructureController>().Setup(interactStructureDetail);
        }

        /// <summary>
        /// Takes the player from the pool by prefab name and publishes it through
        /// ConstantData.player. It is parented without keeping world position, then moved to the
        /// bound center at z 0.
        /// </summary>
        private void InstantiatePlayer(GameObject playerEntity, Transform spawnHolder) {
            var masterObjectPooler = MasterObjectPooler.Instance;

            var playerObject = masterObjectPooler.GetObject(playerEntity.name);
            ConstantData.player = playerObject;

            _playerEntityInstantiated = playerObject;
            _playerEntityInstantiated.GetComponent<PlayerStateController>().FactorySetup();
            _playerEntityInstantiated.transform.SetParent(spawnHolder, false);

            _playerEntityInstantiated.transform.position = new Vector3(BoundHelper.GetCenterPosition().x, BoundHelper.GetCenterPosition().y, 0);
        }

        /// <summary>
        /// Time counting and spawn checks are always switched together, in the same direction.
        /// </summary>
        public void ToggleIsNotSpawnEnemy() {
            isNotSpawnEnemy = !isNotSpawnEnemy;

            if (isNotSpawnEnemy) {
                _gamePlayStateController.SetCountTimeEnable(false);
                _gamePlayStateController.SetCheckSpawnEnable(false);
            } else {
                _gamePlayStateController.SetCountTimeEnable(true);
                _gamePlayStateController.SetCheckSpawnEnable(true);
            }
        }

        /// <summary>
        /// The enemy check runs before the event check; since it can set _lastTimer to the current
        /// tick, the event guard sees that updated value.
        /// </summary>
        public void HandleCheckSpawnTimer() {
            HandleCheckSpawnEnemy();
            HandleCheckSpawnEvent();
        }

        private void HandleCheckSpawnEvent() {
            // Events are skipped when _lastTimer already holds the current tick.
            if (_lastTimer == ConstantData.checkSpawnTimer) {
                return;
            }

            HandleCheckSpawnHoard();
            HandleCheckSpawnRandomAreaDamage();
        }

        private void HandleCheckSpawnHoard() {
            foreach (var hoardEventStruct in _currentSpawnEnemySequenceScripableObject.hoardEventList) {
                HandleSpawnHoard(hoardEventStruct);
            }
        }

        /// <summary>
        /// A hoard fires only on the exact tick equal to spawnAt. It is turned to face the player
        /// and filled with members, and its HoardController gets the configured speed and duration.
        /// </summary>
        private void HandleSpawnHoard(HoardEventStruct hoardEventStruct) {
            if (ConstantData.checkSpawnTimer != hoardEventStruct.spawnAt) {
                return;
            }

            List<Vector2> positionList = CombatHelper.GetRandomPositionAroundPlayer(1, hoardDistant, hoardDistant);

            GameObject hoard = MasterObjectPoolerHelper.GetNewObject(hoardPrefab.name, positionList[0]);
            hoard.transform.rotation = CombatHelper.GetRotationToTarget(hoard.transform.position, CombatHelper.GetPlayerPositionVector2());
            SetupHoardMember(hoard.transform, hoardEventStruct.enemyType, hoardEventStruct.enemyCount);

            var hoardController = hoard.GetComponent<HoardController>();
            hoardController.Setup(hoardSpeed, hoardDuration);

            _eventInstantiated.Add(hoardController);
        }

        /// <summary>
        /// Members come from InstantiateRefEnemy, so they ignore the top-up cap but are still
        /// tracked per type. They are parented to the hoard so they move with it, with flipping
        /// fixed, a 100 slow for the hoard duration, collider and bounce off, and a random local
        /// offset added after parenting.
        /// </summary>
        private void SetupHoardMember(Transform parent, EnemyEntityEnum entityEnum, int enemyCount) {
            for (int i = 0; i < enemyCount; i++) {
                GameObject enemy = InstantiateRefEnemy(entityEnum.ToString(), parent.position);
                enemy.transform.SetParent(parent.transform);

                var enemyAnimationController = enemy.GetComponent<EnemyAnimationController>();
                enemyAnimationController.SetFlip();
                enemyAnimationController.SetEnableFlip(false);

                enemy.GetComponent<EnemyMockingStatusController>().SetSlow(100, hoardDuration);
                enemy.GetComponent<EnemyMockingMoveBehavior>().SetActiveCollider(false);
                enemyAnimationController.UpdateAnimationSpeed(1f);

                enemy.GetComponent<EnemyMockingAttackController>().SetDisableBounce(true);

                float xPosition = Random.Range(minDistance.x, maxDistance.x);
                float yPosition = Random.Range(minDistance.y, maxDistance.y);
                enemy.transform.localPosition += new Vector3(xPosition, yPosition, 0);
            }
        }

        private void HandleCheckSpawnRandomAreaDamage() {
            foreach (var randomAreaDamageEventStruct in _currentSpawnEnemySequenceScripableObject.randomAreaDamageList) {
                HandleSpawnAreaDamage(randomAreaDamageEventStruct);
            }
        }

        /// <summary>
        /// Schedules roundCount rounds spaced by delayBeforeSpawn + delayBetweenRound. With 1.5 and
        /// 0.5 and three rounds, rounds start at 0, 2 and 4 seconds.
        /// </summary>
        private void HandleSpawnAreaDamage(RandomAreaDamageEventStruct randomAreaDamageEventStruct) {
            if (ConstantData.checkSpawnTimer != randomAreaDamageEventStruct.spawnAt) {
                return;
            }

            float delayTime = 0f;
            for (int i = 0; i < randomAreaDamageEventStruct.roundCount; i++) {
                int lateCallId = LeanTween.delayedCall(delayTime, () => {
                    SpawnAreaDamage(randomAreaDamageEventStruct);
                    _randomDamageGroupLeanTweenIdList.Dequeue();
                }).id;
                _randomDamageGroupLeanTweenIdList.Enqueue(lateCallId);

                delayTime += randomAreaDamageEventStruct.delayBeforeSpawn + randomAreaDamageEventStruct.delayBetweenRound;
            }
        }

        /// <summary>
        /// Each of the areaCount positions gets an indicator that lasts delayBeforeSpawn, then a
        /// damage object at the same point facing the player.
        /// </summary>
        private void SpawnAreaDamage(RandomAreaDamageEventStruct randomAreaDamageEventStruct) {
            //Indicator
            List<Vector2> positionList = CombatHelper.GetRandomPositionAroundPlayer(randomAreaDamageEventStruct.areaCount, randomAreaDamageDistant.x, randomAreaDamageDistant.y);
            foreach (var position in positionList) {
                GameObject indicatorPrefab = MasterObjectPoolerHelper.GetNewObject(randomAreaDamageIndicatorPrefab.name, position);
                var indicatorController = indicatorPrefab.GetComponent<CombatIndicatorController>();
                indicatorPrefab.transform.localScale = new Vector3(indicatorPrefab.transform.localScale.x * indicatorScale.x,
                    indicatorPrefab.transform.localScale.y * indicatorScale.y,
                    indicatorPrefab.transform.localScale.z);
                // With delayBeforeSpawn 1.5 and offsetPrefabTime 0.2, the indicator runs 1.5
                // seconds and the damage object spawns at 1.3 seconds.
                indicatorController.SetupIndicator(randomAreaDamageEventStruct.delayBeforeSpawn, true);
                _eventInstantiated.Add(indicatorController);

                //AOE
                int lateCallId = LeanTween.delayedCall(randomAreaDamageEventStruct.delayBeforeSpawn - offsetPrefabTime, () => {
                    GameObject areaPrefab = MasterObjectPoolerHelper.GetNewObject(randomAreaDamageEventStruct.areaPrefab.name, position);
                    areaPrefab.transform.rotation = CombatHelper.GetRotationToTarget(areaPrefab.transform.position, CombatHelper.GetPlayerPositionVector2());
                    areaPrefab.GetComponent<DamageEffectController>().SetupWithDamage(randomAreaDamageEventStruct.damage);
                    var poolable = areaPrefab.GetComponent<PoolableMonoBehaviour>();
                    _eventInstantiated.Add(poolable);
                    _randomDamageLeanTweenIdList.Dequeue();
                }).id;
                _randomDamageLeanTweenIdList.Enqueue(lateCallId);
            }
        }

        /// <summary>
        /// Normal, special and boss patterns are checked in that order on every tick.
        /// </summary>
        private void HandleCheckSpawnEnemy() {
            HandleCheckSpawnNormalEnemy();
            HandleCheckSpawnSpecialEnemy();
            HandleCheckSpawnBossEnemy();
        }

        private void HandleCheckSpawnNormalEnemy() {
            foreach (var spawnEnemyPatternDetail in _currentSpawnEnemySequenceScripableObject.normalEnemySpawnList) {
                HandleCheckSpawnPattern(spawnEnemyPatternDetail);
            }
        }

        private void HandleCheckSpawnSpecialEnemy() {
            foreach (var spawnEnemyPatternDetail in _currentSpawnEnemySequenceScripableObject.specialEnemySpawnList) {
                HandleCheckSpawnPattern(spawnEnemyPatternDetail);
            }
        }

        private void HandleCheckSpawnBossEnemy() {
            foreach (var spawnEnemyPatternDetail in _currentSpawnEnemySequenceScripableObject.bossEnemySpawnList) {
                HandleCheckSpawnPattern(spawnEnemyPatternDetail, true);
            }
        }

        /// <summary>
        /// An entry is live from startSpawnAt to stopSpawnAt inclusive, and a stopSpawnAt of 0
        /// means only the start tick.
        /// </summary>
        private void HandleCheckSpawnPattern(SpawnEnemyPatternDetailStruct spawnEnemyPatternDetailStruct, bool isBoss = false) {
            foreach (var spawnEnemyDetailStruct in spawnEnemyPatternDetailStruct.SpawnEnemyDetailStructList) {
                bool isNotYetPassStart = ConstantData.checkSpawnTimer < spawnEnemyDetailStruct.startSpawnAt;

                int stopSpawnAt = spawnEnemyDetailStruct.stopSpawnAt;
                if (spawnEnemyDetailStruct.stopSpawnAt == 0) {
                    stopSpawnAt = spawnEnemyDetailStruct.startSpawnAt;
                }

                bool isIsPassStop = ConstantData.checkSpawnTimer > stopSpawnAt;

                if (isNotYetPassStart || isIsPassStop) continue;

                // Duration is measured on secondTimer, not checkSpawnTimer: with start 60,
                // interval 10 and secondTimer 80, duration 20 spawns, while 85 is skipped.
                int duration = ConstantData.secondTimer - spawnEnemyDetailStruct.startSpawnAt;
                // _lastTimer is a single field, so once any interval-zero entry spawns in a tick,
                // later interval-zero entries in that tick are skipped.
                if (spawnEnemyPatternDetailStruct.spawnInterval == 0 && _lastTimer == ConstantData.checkSpawnTimer) {
                    continue;
                }

                if (spawnEnemyPatternDetailStruct.spawnInterval != 0 && duration % spawnEnemyPatternDetailStruct.spawnInterval != 0 && duration != 0) continue;
                if (spawnEnemyPatternDetailStruct.spawnInterval == 0) _lastTimer = ConstantData.checkSpawnTimer;

                // Boss flow waits for an audio beat, stops spawn checks, switches sound and shows
                // the countdown. The arena is set up after the same delay the countdown was given.
                // The entity name must also exist in BossEntityEnum or Enum.Parse throws.
                if (isBoss) {
                    AudioController.Instance.NewBeatEvent(() => {
                        float delayTime = 6.2222223f;
                        _gamePlayStateController.SetCheckSpawnEnable(false);
                        AudioController.Instance.PlayOneShotSfx(Globals.SfxGameBossIncoming);
                        AudioController.Instance.PlayBgm(Globals.BossBgmStringKey, true);
                        AudioController.Instance.SetCountInterval(true);

                        UIController.instance.StartCountdownBoss(delayTime, (BossEntityEnum) Enum.Parse(typeof(BossEntityEnum), spawnEnemyDetailStruct.entityEnum.ToString()));

                        _currentSequenceDelayLeanTweenId = LeanTween.delayedCall(delayTime, () => {
                            SetupBossArena(spawnEnemyDetailStruct.entityEnum.ToString());
                        }).id;
                    }, new int[1]);
                } else {
                    // Names that parse as MiniBossEntityEnum get extra count from the corruption
                    // value, truncated to int, so 1.9 adds 1.
                    if (Enum.TryParse(spawnEnemyDetailStruct.entityEnum.ToString(), out MiniBossEntityEnum miniBossEntityEnum)) {
                        InstantiateEnemy(spawnEnemyDetailStruct.entityEnum.ToString(), spawnEnemyDetailStruct.count + (int) ItemDataManager.Instance
                            .GetCorruptionDetail(CorruptionTypeEnum.SpawnExtraMiniBoss).GetCurrentCorruptionValue());
                    } else {
                        InstantiateEnemy(spawnEnemyDetailStruct.entityEnum.ToString(), spawnEnemyDetailStruct.count);
                    }
                }
            }
        }

        public void ClearArena() {
            _mapGenerator.ClearArena();
            UIController.instance.DisableBossHealthBar();
        }

        /// <summary>
        /// Bounds and arena are built before the boss exists; InstantiateEnemy tops up to one, so
        /// no second boss of that type spawns while one is tracked.
        /// </summary>
        public void SetupBossArena(string bossName) {
            BoundHelper.SetupBossArena();
            _mapGenerator.CreateArena();
            ConstantData.IsBossAlive = true;
            InstantiateEnemy(bossName, 1);
        }

        /// <summary>
        /// While bosses remain, spawn checks resume only if the game is still in gameplay state.
        /// </summary>
        public void OnBossDead() {
            if (IsAllBossDead()) {
                GoToGameOverState();
            } else {
                if (ConstantData.currentGameState == GameState.GameplayState) {
                    _gamePlayStateController.SetCheckSpawnEnable(true);
                }
            }
        }

        public bool IsAllBossDead() {
            // Compares kills with the number of boss pattern entries: with two entries, the second
            // kill ends the stage.
            return ConstantData.KillBossCount >= _currentSpawnEnemySequenceScripableObject.bossEnemySpawnList.Length;
        }

        /// <summary>
        /// Makes the player immune, locks input, shows the summary and clears enemies and bullets.
        /// After a delay computed by LeanTweenHelper from 16 and 30, it hands over to the game over
        /// state.
        /// </summary>
        private void GoToGameOverState() {
            ConstantData.IsPlayerCannotTakeDamage = true;
            UIController.instance.SetIsLockInput(true);
            UIController.instance.ShowMenu(UIType.SummaryScreen, true);

            ClearEnemy();
            ClearBullet();

            float delayTransitionTime = LeanTweenHelper.ConvertFrameToSeconds(16, 30);
            LeanTween.delayedCall(delayTransitionTime, () => {
                _gameStateController.GoToGameOverState();
            });
        }

        /// <summary>
        /// count is a target for the type, not an amount to add: a target of 5 with 3 tracked
        /// spawns 2, and with 6 tracked spawns none. An unknown name throws from Enum.Parse.
        /// </summary>
        public void InstantiateEnemy(string entityName, int count, Vector2 targetPosition = default) {
            EnemyEntityEnum enemyEntity = (EnemyEntityEnum) Enum.Parse(typeof(EnemyEntityEnum), entityName);
            int spawnCount = count - _enemyEntityInstantiatedDictionary[enemyEntity].Count;

            if (spawnCount <= 0) {
                return;
            }

            for (int i = 0; i < spawnCount; i++) {
                HandleSpawnEnemy(enemyEntity, targetPosition);
            }
        }

        /// <summary>
        /// Spawns exactly one with no cap and returns it, for callers that need the object itself.
        /// </summary>
        public GameObject InstantiateRefEnemy(string entityName, Vector2 targetPosition = default) {
            EnemyEntityEnum enemyEntity = (EnemyEntityEnum) Enum.Parse(typeof(EnemyEntityEnum), entityName);
            return HandleSpawnEnemy(enemyEntity, targetPosition);
        }

        /// <summary>
        /// Only boss types use a pool named after themselves; every other type shares the base
        /// enemy pool and is configured through IFactorySetup with its enum.
        /// </summary>
        private GameObject HandleSpawnEnemy(EnemyEntityEnum enemyEntityEnum, Vector2 targetPosition = default) {
            string spawnPoolName = enemyEntityEnum.ToString();

            if (!EnumHelper.CreateStringListFromEnum<BossEntityEnum>().Contains(enemyEntityEnum.ToString())) {
                spawnPoolName = baseEnemyPrefab.name;
            }

            var masterObjectPooler = MasterObjectPooler.Instance;
            var enemyObject = masterObjectPooler.GetObject(spawnPoolName);

            _enemyEntityInstantiatedDictionary[enemyEntityEnum].Add(enemyObject);

            enemyObject.GetComponent<IFactorySetup>()?.FactorySetup(enemyEntityEnum);
            enemyObject.transform.SetParent(entityHolder.transform, false);
            // The default (0, 0) stands for no position, so an explicit target at the origin also
            // gets a random point near the camera center.
            if (targetPosition == default) {
                targetPosition = CameraController.Instance.GetRandomPositionAroundCameraCenter(ConstantData.spawnRadius, ConstantData.maxSpawnRadius);
            }

            // Warp moves the NavMeshAgent itself, which setting the transform position alone would
            // not.
            enemyObject.GetComponent<NavMeshAgent>().Warp(targetPosition);

            return enemyObject;
        }

        /// <summary>
        /// Removes the released enemy from whatever list holds it. It also prunes any tracked enemy
        /// whose scene name contains "DontDestroyOnLoad", iterating a copy so removal is allowed
        /// during the loop.
        /// </summary>
        public void RemoveEnemyFromListOnRelease(GameObject targetEnemy) {
            foreach (var keyValuePair in _enemyEntityInstantiatedDictionary) {
                if (keyValuePair.Value.Contains(targetEnemy)) {
                    keyValuePair.Value.Remove(targetEnemy);
                }

                var enemyInstantiatedList = keyValuePair.Value;
                if (enemyInstantiatedList.Count > 0) {
                    foreach (var gameObject in enemyInstantiatedList.ToList()) {
                        if (gameObject.gameObject.scene.name.Contains("DontDestroyOnLoad")) {
                            if (keyValuePair.Value.Contains(gameObject)) {
                                keyValuePair.Value.Remove(gameObject);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adding the same bullet twice keeps one entry.
        /// </summary>
        public void AddBulletToList(PoolableMonoBehaviour bulletController) {
            if (_bulletInstantiated.Contains(bulletController)) {
                return;
            }

            _bulletInstantiated.Add(bulletController);
        }

        public void RemoveBulletFromList(PoolableMonoBehaviour bulletController) {
            if (!_bulletInstantiated.Contains(bulletController)) {
                return;
            }

            _bulletInstantiated.Remove(bulletController);
        }

        public void RemoveFromEventList(PoolableMonoBehaviour poolableMonoBehaviour) {
            if (!_eventInstantiated.Contains(poolableMonoBehaviour)) {
                return;
            }

            _eventInstantiated.Remove(poolableMonoBehaviour);
        }

        private bool IsHaveEnemy() {
            return GetCurrentEnemyList().Count > 0;
        }

        /// <summary>
        /// Returns a fresh flattened list on each call, so callers may change it without touching
        /// the tracked lists.
        /// </summary>
        public List<GameObject> GetCurrentEnemyList() {
            List<GameObject> currentList = new List<GameObject>();

            foreach (var keyValuePair in _enemyEntityInstantiatedDictionary) {
                foreach (var enemyEntityInstantiated in keyValuePair.Value) {
                    currentList.Add(enemyEntityInstantiated);
                }
            }

            return currentList;
        }

        /// <summary>
        /// Linear scan on transform positions with z dropped by the Vector2 conversion; on a tie
        /// the earlier enemy is kept.
        /// </summary>
        public GameObject GetNearestEnemyEntity(Vector2 currentPosition) {
            if (!IsHaveEnemy()) {
                return null;
            }

            List<GameObject> currentList = GetCurrentEnemyList();
            GameObject closestEnemy = currentList[0];

            foreach (GameObject currentEnemy in currentList) {
                if (Vector2.Distance(currentPosition, currentEnemy.transform.position)
                    < Vector2.Distance(currentPosition, closestEnemy.transform.position)) {
                    closestEnemy = currentEnemy;
                }
            }

            return closestEnemy;
        }

        /// <summary>
        /// Skips the start enemy and measures to IAttackController center positions where present;
        /// no distance cap is applied here, and null comes back when the start is the only enemy.
        /// </summary>
        public GameObject GetNearestEnemyInChainRange(GameObject start) {
            if (!IsHaveEnemy()) {
                return null;
            }

            GameObject closestEnemy = null;

            float distance = float.MaxValue;
            foreach (var enemy in GetCurrentEnemyList()) {
                if (enemy == start) continue; // Skipping start 

                Vector3 position = enemy.transform.position;
                var bossController = enemy.GetComponent<IAttackController>();
                if (bossController != null) {
                    position = bossController.GetCenterPosition();
                }

                var currentDistance = Vector2.Distance(start.transform.position, position);
                if (currentDistance < distance) {
                    distance = currentDistance;
                    closestEnemy = enemy;
                }
            }

            return closestEnemy;
        }

        /// <summary>
        /// Sorts by distance to center positions and takes the first numberOfEnemy, clamped to the
        /// list size; an empty state returns an empty list, and a negative count makes GetRange
        /// throw.
        /// </summary>
        public List<GameObject> GetMultipleNearestEnemyEntity(GameObject currentEntity, int numberOfEnemy) {
            if (!IsHaveEnemy()) {
                return new List<GameObject>();
            }

            List<GameObject> currentList = GetCurrentEnemyList();

            if (currentList.Count < numberOfEnemy) {
                numberOfEnemy = currentList.Count;
            }

            currentList = currentList.OrderBy(x => {
                Vector3 position = x.transform.position;
                var bossController = x.GetComponent<IAttackController>();
                if (bossController != null) {
                    position = bossController.GetCenterPosition();
                }

                return Vector2.Distance(currentEntity.transform.position, position);
            }).ToList();

            currentList = currentList.GetRange(0, numberOfEnemy);
            return currentList;
        }

        /// <summary>
        /// Keeps only enemies with an IActor that is not a boss and uses transform positions;
        /// unlike the method above, it returns null when none qualify.
        /// </summary>
        public List<GameObject> GetMultipleNearestEnemyExceptBoss(GameObject currentEntity, int numberOfEnemy) {
            List<GameObject> listWithoutBoss = new List<GameObject>();
            foreach (var enemy in GetCurrentEnemyList()) {
                var actor = enemy.GetComponent<IActor>();
                if (actor != null && !actor.IsBoss()) {
                    listWithoutBoss.Add(enemy);
                }
            }

            if (listWithoutBoss.Count == 0) {
                return null;
            }

            if (listWithoutBoss.Count < numberOfEnemy) {
                numberOfEnemy = listWithoutBoss.Count;
            }

            listWithoutBoss = listWithoutBoss.OrderBy(x => { return Vector2.Distance(currentEntity.transform.position, x.transform.position); }).ToList();

            listWithoutBoss = listWithoutBoss.GetRange(0, numberOfEnemy);
            return listWithoutBoss;
        }

        public bool GetIsHaveEnemy() {
            // Tests the number of type keys, not of live enemies, so it is true after
            // SetupEnemyLists even with no enemy present.
            return _enemyEntityInstantiatedDictionary is { Count: > 0 };
        }

        public MapGenerationData GetStageData(int index) {
            return _mapGenerator.GetStageData(index);
        }

        private void ClearPlayer() {
            if (_playerEntityInstantiated == null) {
                return;
            }

            _playerEntityInstantiated.GetComponent<PlayerStateController>().ReleasePlayer();
            _playerEntityInstantiated = null;
            ConstantData.player = null;
        }

        /// <summary>
        /// Iterates a snapshot copy, so a release that calls RemoveEnemyFromListOnRelease cannot
        /// break the loop; the lists are then emptied.
        /// </summary>
        public void ClearEnemy() {
            foreach (var enemy in GetCurrentEnemyList()) {
                enemy.GetComponent<PoolableMonoBehaviour>().Release();
            }

            foreach (var keyValuePair in _enemyEntityInstantiatedDictionary) {
                keyValuePair.Value.Clear();
            }
        }

        private void ClearBullet() {
            // One release may take several entries off the list, so the index stays within its count.
            for (int i = _bulletInstantiated.Count - 1; i >= 0; i = Mathf.Min(i, _bulletInstantiated.Count) - 1) {
                _bulletInstantiated[i].Release();
            }

            // Drops any entries whose release did not remove them from the list.
            _bulletInstantiated.Clear();
        }

        /// <summary>
        /// Only active objects are released, since inactive ones are taken to be back in their pool
        /// already.
        /// </summary>
        private void ClearEvent() {
            foreach (var poolableMonoBehaviour in _eventInstantiated) {
                if (poolableMonoBehaviour.gameObject.activeSelf) poolableMonoBehaviour.Release();
            }

            _eventInstantiated.Clear();
        }

        private void ClearEntity() {
            ClearPlayer();
            ClearEnemy();
            ClearBullet();
            ClearEvent();
        }

        /// <summary>
        /// Pending callbacks are cancelled before entities are cleared so none can spawn into the
        /// cleared stage; the kill count and _lastTimer are reset so the next run starts fresh.
        /// </summary>
        private void ResetVariable() {
            LeanTweenHelper.CheckAndCancelLeanTween(_currentSequenceDelayLeanTweenId);

            foreach (var leanTweenId in _randomDamageGroupLeanTweenIdList) {
                LeanTweenHelper.CheckAndCancelLeanTween(leanTweenId);
            }

            _randomDamageGroupLeanTweenIdList.Clear();

            foreach (var leanTweenId in _randomDamageLeanTweenIdList) {
                LeanTweenHelper.CheckAndCancelLeanTween(leanTweenId);
            }

            _randomDamageLeanTweenIdList.Clear();

            ClearEntity();
            ConstantData.KillBossCount = 0;
            _lastTimer = 0;
        }

        public void SetTimer(int value) {
            _timeCounter.SetTimer(value);
        }

        public void OnTearDown() {
            ResetVariable();
        }
    }
}
