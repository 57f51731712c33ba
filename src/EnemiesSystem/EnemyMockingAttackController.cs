/*
 * Drives a pooled enemy's attacks. Setup, called by the state controller, reads attack data from
 * the enemy's data asset, passes the movement range to the move behaviour and configures the
 * explosion behaviour on the same object. Each frame, while the enemy is in Move, a player exists
 * and the enemy has no explosion, it fires a pooled bullet whenever it is in range and off
 * cooldown. Touching the player either starts the explosion sequence or deals contact damage with
 * its own cooldown and an optional bounce back.
 */
using BulletSystem;
using CombatSystem;
using QFSW.MOP2;
using UnityEngine;
using Utilities;
using EnemySystem.Default;

namespace EnemiesSystem
{
    public class EnemyMockingAttackController : MonoBehaviour
    {
        private GameObject _bulletPrefab;
        private float _baseDelayAttack;
        private bool _haveRangeAttack;
        private float _baseMoveRangeRange;
        private float _baseRangeAttackRange;
        
        private EnemyMockingStateController _stateController;
        private EnemyMockingStatusController _statusController;
        private EnemyMockingMoveBehavior _moveBehavior;
        private EnemyExplosionBehavior _enemyExplosionBehavior;
        private EnemySpriteController _spriteController;

        private float _currentDamage;

        private bool _isAttackCooldown;
        private int _attackDashLeanTweenId;
        private int _attackCoolDownLeanTweenId;
        
        private bool _isCollideDamageCooldown;
        private int _collideDamageCoolDownLeanTweenId;

        private bool _isDisableBounce;

        /// <summary>
        /// Cached in Awake because Setup configures it and both Update and the trigger query it.
        /// </summary>
        private void Awake()
        {
            _enemyExplosionBehavior = GetComponent<EnemyExplosionBehavior>();
        }

        public void Setup(EnemyMockingStateController stateController, EnemyMockingStatusController statusController, EnemyMockingAttackController attackController, EnemyMockingMoveBehavior moveBehavior, EnemySpriteController spriteController)
        {
            _stateController = stateController;
            _statusController = statusController;
            _moveBehavior = moveBehavior;
            _spriteController = spriteController;
            
            _isAttackCooldown = false;
            
            _isCollideDamageCooldown = false;

            _isDisableBounce = false;

            EnemyDataScriptableObject enemyData = stateController.GetData();
            _bulletPrefab = enemyData.bulletPrefab;
            _baseDelayAttack = enemyData.baseDelayAttack;
            _haveRangeAttack = enemyData.haveRangeAttack;
            _baseMoveRangeRange = enemyData.baseMoveRangeRange;
            _baseRangeAttackRange = enemyData.baseRangeAttackRange;
            
            // This runs before the move behaviour picks a target, and it decides whether the enemy
            // keeps its distance from the player.
            _moveBehavior.SetupMoveAttackData(_haveRangeAttack, _baseMoveRangeRange);
            _enemyExplosionBehavior.Setup(enemyData.indicatorPrefabs, enemyData.explosionPrefab, enemyData.explosionChargeTime, enemyData.explosionSize, enemyData.explosionDamage);
        }

        /// <summary>
        /// Damage for both bullets and contact hits; it is set outside Setup, so it keeps its last
        /// value until updated again.
        /// </summary>
        public void UpdateCurrentDamage(float damage)
        {
            _currentDamage = damage;
        }
        
        private void Update()
        {
            if (_stateController == null)
            {
                return;
            }

            if (!CombatHelper.GetIsHavePlayer())
            {
                return;
            }

            if (_stateController.GetCurrentState() != EnemyMockingState.Move)
            {
                return;
            }
            
            // Exploding enemies never shoot; their only attack is the contact explosion.
            if (_enemyExplosionBehavior.HaveExplosion())
            {
                return;
            }

            Attack();
        }

        private void Attack()
        {
            if (_isAttackCooldown)
            {
                return;
            }

            HandleRangeAttack();
        }

        private void HandleRangeAttack()
        {
            if (_haveRangeAttack && IsInRangeAttackRange())
            {
                OnRangeAttack();
            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (!other.CompareTag(Globals.PlayerTag))
            {
                return;
            }

            // An enemy with an explosion deals no ordinary contact damage; the explosion behaviour
            // ignores repeat touches during its countdown.
            if (_enemyExplosionBehavior.HaveExplosion())
            {
                _enemyExplosionBehavior.StartExplosionSequence();
                return;
            }
            
            OnDealCollideDamage();
        }

        private void OnDealCollideDamage()
        {
            if (_isCollideDamageCooldown)
            {
                return;
            }

            // The flag is set before damage is dealt and cleared by a delayed call after
            // Globals.EnemiesCollideDamageCooldown, so a second trigger entry within that time
            // deals no damage.
            _isCollideDamageCooldown = true;
            ConstantData.player.GetComponent<IActor>().ReceiveDamage(_currentDamage);

            if (!_isDisableBounce)
            {
                _moveBehavior.HandleBounce(Globals.DefaultBounceBackDistance);
            }

            _collideDamageCoolDownLeanTweenId = (LeanTween.delayedCall(Globals.EnemiesCollideDamageCooldown, () => { _isCollideDamageCooldown = false; }).id);
        }

        private void OnRangeAttack()
        {
            // The cooldown is set first, so Update cannot fire again before DelayAttack's call
            // clears it after baseDelayAttack seconds.
            _isAttackCooldown = true;
            SpawnRangeAttack();
            DelayAttack();
        }

        private void SpawnRangeAttack()
        {
            GameObject rangeAttack = MasterObjectPooler.Instance.GetObject(_bulletPrefab.name);
            // The bullet starts from the sprite transform, not the root, and aims at the player's
            // position at the moment of firing.
            rangeAttack.GetComponent<EnemyBulletController>().SetupEnemyBullet(_currentDamage, _spriteController.GetSpriteTransform().transform.position, CombatHelper.GetPlayerPositionVector2(), 3f);
        }

        private void DelayAttack()
        {
            _attackCoolDownLeanTweenId = (LeanTween.delayedCall(_baseDelayAttack, () => { _isAttackCooldown = false; }).id);
        }

        private bool IsInRangeAttackRange()
        {
            // Measured from the sprite position, the same point the bullet starts from; a distance
            // exactly equal to the range counts as in range.
            return Vector2.Distance(_spriteController.GetSpriteTransform().transform.position, CombatHelper.GetPlayerPositionVector2()) <= _baseRangeAttackRange;
        }

        public void SetDisableBounce(bool isDisableBounce)
        {
            _isDisableBounce = isDisableBounce;
        }

        private void ResetVariable()
        {
            _isAttackCooldown = false;
            _bulletPrefab = null;
            _baseDelayAttack = 0;
            _haveRangeAttack = false;
            _baseMoveRangeRange = 0;
            _baseRangeAttackRange = 0;
        }

        /// <summary>
        /// Pending cooldown calls are cancelled so they do not run on a pooled object after it is
        /// reused; ResetVariable then clears the data until the next Setup.
        /// </summary>
        private void OnDisable()
        {
            LeanTweenHelper.CheckAndCancelLeanTween(_attackCoolDownLeanTweenId);
            LeanTweenHelper.CheckAndCancelLeanTween(_attackDashLeanTweenId);
            LeanTweenHelper.CheckAndCancelLeanTween(_collideDamageCoolDownLeanTweenId);
            
            ResetVariable();
        }
    }
}
