/*
 * Runs the queen's egg-laying move. Execute locks sprite flipping and starts a coroutine that
 * plays SpawnEgg and schedules a shoot-egg effect. At 140/60 s, the coroutine scatters areaCount
 * landing points around the boss, fires one pooled falling egg to each and records the points.
 * When the fall time has passed, SpawnAreaDamage puts a minion and a warning indicator on every
 * point and schedules the minions' growth, their switch to movement and the explosions, which deal
 * damage through OnHitTarget because this class is their bullet owner. The move finishes 140/60 s
 * plus delayAfterMoveSetComplete after it began. StopExecute then cancels every pending timer,
 * releases explosions and indicators, and forgets the minions and points.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CombatSystem;
using EnemySystem.Default;
using FactorySystem;
using ItemSystem;
using ItemSystem.CorruptionSystem;
using SkillSystem;
using UnityEngine;
using Utilities;

namespace EnemiesSystem.Boss.TheQueen
{
    public class TheQueenBombSpawnAttack : MonoBehaviour, IAttackBehavior, IBulletOwner
    {
        [Header("Tentacle")]
        [SerializeField]
        private float hatchDuration;
        
        [SerializeField]
        private float delayBeforeSpawn;

        [SerializeField]
        private float delayBeforeAttack;

        [SerializeField]
        private float delayAfterMoveSetComplete;

        [SerializeField]
        private int areaCount;

        [SerializeField]
        private float minDistance;

        [SerializeField]
        private float maxDistance;

        [SerializeField]
        private float minAngle;

        [SerializeField]
        private int differentDistanceCount;

        [SerializeField]
        private GameObject spawnPosition;

        [SerializeField]
        private float randomAngle;
        
        [Header("Area")]
        [SerializeField]
        private GameObject shootEggPrefab;
        [SerializeField]
        private float delayShootEgg;
        [SerializeField]
        private GameObject shootEggPositionRef;
        
        [SerializeField]
        private GameObject projectilePrefab;
        
        [SerializeField]
        private GameObject areaPrefab;
        
        [SerializeField]
        private Vector2 areaScale;

        [SerializeField]
        private float areaDamage;

        [Space]
        [Header("Indicator")]
        [SerializeField]
        private GameObject areaIndicator;

        [SerializeField]
        private Vector2 areaIndicatorScale;

        [Header("Minion")]
        [SerializeField]
        private EnemyEntityEnum enemyEntityEnum;
        
        [SerializeField]
        private float minSize;

        private TheQueenAnimationController _animationController;
        private IAttackController _attackController;

        private Coroutine _attackingSequence;
        
        private bool _isAttacking;

        private readonly List<CombatIndicatorController> _areaIndicatorList = new ();

        private readonly List<DamageEffectController> _currentDamageEffectControllerList = new ();

        private readonly List<Vector2> _currentEggPositionList = new ();

        private readonly List<GameObject> _currentMinionList = new ();

        private float _fallDuration;
        private int _delayFallDurationLeanTweenId;
        private int _delayMoveLeanTweenId;
        private int _resizeMinionLeanTweenId;
        private int _delayEggExplodeLeanTweenId;
        private int _delayShootEggLeanTweenId;

        private void Awake()
        {
            // Read once from the egg prefab so SpawnAreaDamage can be timed to when the eggs land.
            _fallDuration = projectilePrefab.GetComponent<TheQueenBombSpawnManager>().GetFallDuration();
        }

        public void Setup(IAttackController attackController, TheQueenAnimationController animationController)
        {
            _attackController = attackController;
            _animationController = animationController;
        }

        public void Execute()
        {
            _isAttacking = true;
            _animationController.SetEnableFlip(false);
            _attackingSequence = StartCoroutine(StartAttackingSequence());
        }

        private IEnumerator StartAttackingSequence()
        {
            _animationController.PlayAnimation(TheQueenAnimationEnum.SpawnEgg);
            // Marks the moment, 140/60 ≈ 2.33 s into SpawnEgg, when the landing points are chosen
            // and the eggs are fired.
            var duration = 140f / 60f;

            _delayShootEggLeanTweenId = LeanTween.delayedCall(delayShootEgg, () =>
            {
                MasterObjectPoolerHelper.GetNewObject(shootEggPrefab.name, shootEggPositionRef.transform.position)
                    .GetComponent<DamageEffectController>().OnStayAnimation();
            }).id;
            
            yield return new WaitForSeconds(duration);
            
            // GetAnimationLength is speed-scaled, so this is what is left of the clip after the
            // first wait.
            var leftDuration = _animationController.GetAnimationLength(TheQueenAnimationEnum.SpawnEgg) - duration;
            
            var bossPosition = transform.position;

            // Splits the circle into slots of minAngle degrees: a minAngle of 30 gives 12 slots at
            // 0, 30, …, 330.
            var angleDivider = (int)(360 / minAngle);
            
            var randomAngleList = RandomHelper.GetRandomIntList(0, angleDivider, areaCount);
            var randomDifferentList = RandomHelper.GetRandomIntList(0, differentDistanceCount, areaCount);
            
            // Step between distance rings: a minimum of 2, a maximum of 6 and four rings give a
            // step of 1, so ring index 3 lands 2 + 3 * 1 = 5 units away.
            var distanceDevider = (maxDistance - minDistance) / differentDistanceCount;
            
            SingletonMonoBehaviour<AudioSystem.AudioController>.Instance.PlayOneShotSfx(Globals.SfxAntQueenBossLaysEggs, transform);
            
            for (var i = 0; i < areaCount; i++)
            {
                // Using sin for x and cos for y measures the angle clockwise from straight up:
                // slot angle 0 puts the point above the boss, and 90 puts it to the right.
                var position = new Vector2
                {
                    x = bossPosition.x + (minDistance + randomDifferentList[i] * distanceDevider) * 
                        Mathf.Sin(randomAngleList[i] * minAngle * Mathf.Deg2Rad),
                    y = bossPosition.y + (minDistance + randomDifferentList[i] * distanceDevider) * 
                        Mathf.Cos(randomAngleList[i] * minAngle * Mathf.Deg2Rad)
                };
                
                var range = 0f;
                // Eggs headed to the right of the boss get a tilt between -randomAngle and 0
                // degrees, and the others get one between 0 and randomAngle. The tilt is added to
                // the spawn point's z rotation.
                if (position.x > transform.position.x)
                {
                    range = Random.Range(-randomAngle, 0);
                }
                else
                {
                    range = Random.Range(0, randomAngle);
                }

                var bullet = MasterObjectPoolerHelper.GetNewObject(projectilePrefab.name, spawnPosition.transform.position);
                bullet.transform.rotation = Quaternion.Euler(spawnPosition.transform.rotation.eulerAngles + 
                                                             new Vector3(0, 0, range));
                // Setup moves the egg onto the landing point and runs its own fall, hatch and
                // release timers.
                bullet.GetComponent<TheQueenBombSpawnManager>()
                    .Setup(position, this, hatchDuration);
                _currentEggPositionList.Add(position);
            }

            // Runs independently of the coroutine. StopExecute cancels it if the move ends or is
            // stopped first.
            _delayFallDurationLeanTweenId = LeanTween.delayedCall(_fallDuration, SpawnAreaDamage).id;

            yield return new WaitForSeconds(leftDuration);

            _animationController.PlayAnimation(TheQueenAnimationEnum.Idle);

            // Together with the previous wait, this adds up to delayAfterMoveSetComplete after the
            // eggs are fired. Anything scheduled later than that is cancelled by the StopExecute
            // in OnFinishAttack.
            yield return new WaitForSeconds(delayAfterMoveSetComplete - leftDuration);

            OnFinishAttack();
        }

        private void ClearIndicator()
        {
            foreach (var indicator in _areaIndicatorList)
            {
                indicator.Release();
            }

            _areaIndicatorList.Clear();
        }

        private void OnFinishAttack()
        {
            StopExecute();
            _attackController.SetNextAttack();
        }

        public void StopExecute()
        {
            if (_attackingSequence != null)
            {
                StopCoroutine(_attackingSequence);
                _attackingSequence = null;
            }

            // Iterates a copy and skips objects already inactive, releasing only explosions still
            // active in the scene.
            var copyList = new List<DamageEffectController>(_currentDamageEffectControllerList);

            foreach (var controller in copyList.Where(controller => controller.gameObject.activeInHierarchy))
            {
                controller.Release();
            }

            _currentDamageEffectControllerList.Clear();
            
            ClearIndicator();
            
            _animationController.SetEnableFlip(true);
            _isAttacking = false;
            
            LeanTweenHelper.CheckAndCancelLeanTween(_delayShootEggLeanTweenId);
            LeanTweenHelper.CheckAndCancelLeanTween(_delayFallDurationLeanTweenId);
            LeanTweenHelper.CheckAndCancelLeanTween(_delayMoveLeanTweenId);
            LeanTweenHelper.CheckAndCancelLeanTween(_resizeMinionLeanTweenId);
            LeanTweenHelper.CheckAndCancelLeanTween(_delayEggExplodeLeanTweenId);
            
            // Minions are not released here, only dropped from the list, and the landing points
            // are dropped too.
            _currentMinionList.Clear();
            _currentEggPositionList.Clear();
        }

        public bool GetIsAttacking() => _isAttacking;

        /// <summary>
        /// Runs when the eggs land, and all timings below count from this call. With hatchDuration
        /// 2 and delayBeforeSpawn 0.5, minions start growing at 0.51 s and reach full size at about
        /// 2.01 s, explosions appear at 1.65 s, and minions start moving at 1.85 s.
        /// </summary>
        private void SpawnAreaDamage()
        {
            foreach (var position in _currentEggPositionList)
            {
                SpawnMinion(position);
                
                var damageIndicator = MasterObjectPoolerHelper.GetNewObject(areaIndicator.name, position);

                // Multiplies the pooled object's current x and y scale by areaIndicatorScale,
                // leaving z unchanged.
                damageIndicator.transform.localScale = new Vector3(
                    damageIndicator.transform.localScale.x * areaIndicatorScale.x,
                    damageIndicator.transform.localScale.y * areaIndicatorScale.y,
                    damageIndicator.transform.localScale.z);

                var indicator = damageIndicator.GetComponent<CombatIndicatorController>();
                // The indicator's time matches the delay before the explosions scheduled below.
                indicator.SetupIndicator(hatchDuration - 0.35f);

                _areaIndicatorList.Add(indicator);
            }

            // Delayed just past delayBeforeSpawn. The id is later overwritten by the growth tween
            // itself, so StopExecute cancels whichever stage is pending.
            _resizeMinionLeanTweenId = LeanTween.delayedCall(delayBeforeSpawn + 0.01f, HandleResizeMinion).id;
            _delayMoveLeanTweenId = LeanTween.delayedCall(hatchDuration - 0.15f, HandleMoveMinion).id;
            
            _delayEggExplodeLeanTweenId = LeanTween.delayedCall(hatchDuration - 0.35f, () =>
            {
                foreach (var position in _currentEggPositionList)
                {
                    var damageEffect = MasterObjectPoolerHelper.GetNewObject(areaPrefab.name, position);
                        
                    damageEffect.transform.localScale = new Vector3(
                        damageEffect.transform.localScale.x * areaScale.x,
                        damageEffect.transform.localScale.y * areaScale.y,
                        damageEffect.transform.localScale.z);

                    var damageEffectController = damageEffect.GetComponent<DamageEffectController>();
                    // Index 1 is the value OnHitTarget checks before dealing area damage.
                    damageEffectController.Setup(this, 1);

                    _currentDamageEffectControllerList.Add(damageEffectController);
                }
            }).id;
        }
        
        private void SpawnMinion(Vector2 position)
        {
            var minion = FactoryController.instance.InstantiateRefEnemy(enemyEntityEnum.ToString(), position);
            // Shrinks the new minion to minSize times its scale. HandleResizeMinion later grows it
            // to a uniform scale of 1.
            minion.transform.localScale *= minSize;
            
            var enemyMockingStateController = minion.GetComponent<EnemyMockingStateController>();
            
            if (enemyMockingStateController != null)
            {
                enemyMockingStateController.EnterState(EnemyMockingState.Idle);
                // The minion waits in Idle until HandleMoveMinion switches it to Move.
                enemyMockingStateController.SetIsOnlyDropHealing(true);
            }
            
            var enemySpriteController = minion.GetComponent<EnemySpriteController>();
            
            if (enemySpriteController != null)
            {
                enemySpriteController.CancelAlpha();
            }
            
            _currentMinionList.Add(minion);
        }

        private void HandleMoveMinion()
        {
            foreach (var minion in _currentMinionList)
            {
                var enemyMockingStateController = minion.GetComponent<EnemyMockingStateController>();
                
                if (enemyMockingStateController != null)
                {
                    enemyMockingStateController.EnterState(EnemyMockingState.Move);
                }
            }
        }

        private void HandleResizeMinion()
        {
            var duration = hatchDuration - delayBeforeSpawn;
            // Tweens from minSize to 1 over the rest of the hatch, so the growth ends as the hatch
            // timer runs out.
            _resizeMinionLeanTweenId = LeanTween.value(minSize, 1f, duration).setOnUpdate(OnChangeSize).id;
        }
        private void OnChangeSize(float value)
        {
            foreach (var minion in _currentMinionList)
            {
                // Sets an absolute uniform scale, replacing the minSize-scaled value set in
                // SpawnMinion.
                minion.transform.localScale = Vector3.one * value;
            }
        }

        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0)
        {
            var position = currentBullet.transform.position;

            // Other damage indices are ignored. Targets without IActor, or that cannot take
            // damage, are skipped.
            if (damageIndex == 1)
            {
                var actor = targetGameObject.GetComponent<IActor>();
                
                if (actor == null) return;

                if (!actor.CanTakeDamage()) return;
                
                // Uses the same corruption scaling as the melee hit: 10 area damage at a value of
                // 50 deals 15.
                actor.ReceiveDamage(areaDamage * (1 + (DataManagerSystem.ItemDataManager.Instance.GetCorruptionDetail(
                                        CorruptionTypeEnum.BossDamage
                                    ).GetCurrentCorruptionValue()/100f)));
            }
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet)
        {
        }

        private void OnDisable()
        {
            // Skipped when Setup never ran, since StopExecute needs the animation controller.
            if(_attackController != null) StopExecute();
        }
    }
}
