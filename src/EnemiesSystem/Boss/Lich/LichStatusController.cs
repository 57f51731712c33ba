/*
 * Tracks the lich boss's health and movement speed and reacts to incoming hits. Setup stores the
 * sibling controllers and resets the stats, and OnEnable resets them again only after Setup has
 * run. Damage passes through CombatHelper and updates the boss health bar as a fraction of the
 * corruption-scaled maximum HP. The boss then either enters the Dead state or plays a hit flash.
 * Slows lower a percentage speed value, weakened by tenacity, and a LeanTween delayed call
 * restores it; UpdateMoveSpeed pushes the result to the move and animation controllers, while stun
 * and bounce are accepted with empty bodies.
 */
using CombatSystem;
using EntitySystem;
using EXPSystem;
using ItemSystem.CorruptionSystem;
using MenuSystem;
using UnityEngine;
using Utilities;
using Random = UnityEngine.Random;

namespace EnemiesSystem.Boss.Lich
{
    public class LichStatusController : MonoBehaviour, IActor, IDebuffs
    {
        [SerializeField] private EnemyStatStruct baseStat;

        /// <summary>
        /// Percentage that weakens slows: with 25, a slow acts at 1 - 25/100 = 0.75 of its power,
        /// and with 100 it has no effect at all.
        /// </summary>
        [SerializeField] private float tenacityValue;
        [SerializeField] private ExpSize expSizeDrop;
        [SerializeField] private MealSize mealSizeDrop;
        [SerializeField] private float mealDropChance;

        private LichStateController _stateController;
        private LichMoveController _moveController;
        private LichAttackController _attackController;
        private LichAnimationController _animationController;
        private EnemyStatStruct _currentStat;
        /// <summary>
        /// Speed as a percentage of _currentStat.moveSpeed; it is divided by 100 wherever it is
        /// applied.
        /// </summary>
        private float _speedValue;
        /// <summary>
        /// Id of the pending delayed call that ends the current slow, kept so it can be cancelled.
        /// </summary>
        private int _slowedLeanTweenId;

        public void Setup(
            LichStateController stateController, LichMoveController moveController, LichAttackController attackController,
            LichAnimationController enemyAnimationController
        )
        {
            _stateController = stateController;
            _moveController = moveController;
            _attackController = attackController;
            _animationController = enemyAnimationController;
            ResetVariable();
        }

        public void OnEnable()
        {
            // Before Setup the controllers are null and UpdateMoveSpeed would dereference them, so
            // the first reset is left to Setup.
            if (_stateController == null)
                return;
            ResetVariable();
        }

        public void ReceiveDamage(float damage)
        {
            // Hits after death are ignored so the death sound and the Dead state are not triggered
            // again.
            if (IsDead())
            {
                return;
            }
            
            CalculateDamageReceive(damage);
        }

        public bool CanTakeDamage()
        {
            return IsDead() == false;
        }

        private void CalculateDamageReceive(float damage)
        {
            _currentStat.health = CombatHelper.CalculateHpAfterDamaged(damage, _currentStat.health, EntityType.Enemy);
            // The bar fraction uses the same corruption scaling as ResetVariable: base 1000 HP
            // with corruption 20 gives a maximum of 1200, so 600 HP left shows 0.5.
            UIController.instance.UpdateBossHealthBar((_currentStat.health / (baseStat.health *
                (1 + DataManagerSystem.ItemDataManager.Instance.GetCorruptionDetail(CorruptionTypeEnum.BossMaxHp)
                    .GetCurrentCorruptionValue() / 100f))));
            if (IsDead())
            {
                AudioSystem.AudioController.Instance.PlayOneShotSfx(Globals.SfxLichBossDies, transform);
                _stateController.EnterState(BossState.Dead);
            }
            else
            {
                AudioSystem.AudioController.Instance.PlayOneShotSfx(Globals.SfxLichBossGetsHit, transform);
                _animationController.PlayTakeDamageFlash();
            }
        }

        #region DEBUFFS
        public void SetStun(float stunDuration) { }

        public void SetBounce(float setBounceDistance) { }

        public void SetSlow(float setSlowPower, float duration)
        {
            // The effective slow is power × (1 - tenacity/100); power 40 with tenacity 100 gives
            // 0, so the call is dropped, as it is for a non-positive duration.
            if ((setSlowPower * (1f - tenacityValue / 100f)) <= 0 || duration <= 0)
            {
                return;
            }
            
            // Cancelling the earlier restore keeps an older timer from ending this slow early; a
            // new slow replaces the old one rather than stacking.
            LeanTweenHelper.CheckAndCancelLeanTween(_slowedLeanTweenId);
            // A slow of 40 with tenacity 25 subtracts 30 points from the default percentage.
            _speedValue = Globals.DefaultEnemyPercentSpeed - (setSlowPower * (1f - tenacityValue / 100f));
            UpdateMoveSpeed();
            _slowedLeanTweenId = LeanTween.delayedCall(duration, () =>
            {
                _speedValue = Globals.DefaultEnemyPercentSpeed;
                UpdateMoveSpeed();
            }).id;
        }

        /// <summary>
        /// Only stores the value; it takes effect on the next UpdateMoveSpeed call.
        /// </summary>
        public void SetSpeed(float speed)
        {
            _speedValue = speed;
        }
        #endregion

        #region Getter
        private bool IsDead()
        {
           // Zero health counts as dead.
           return GetCurrentHp() <= 0;
        }

        private float GetCurrentHp()
        {
            return _currentStat.health;
        }

        public float GetCurrentDamage()
        {
            return _currentStat.damage;
        }

        public float GetCurrentMoveSpeed()
        {
            // Unlike UpdateMoveSpeed, this ignores ConstantData.IsStopEnemyMove.
            return _currentStat.moveSpeed * (_speedValue / 100f);
        }

        public void UpdateMoveSpeed()
        {
            float moveSpeed = _currentStat.moveSpeed;
            // Multiplier of 0 when the global stop flag is set, freezing movement without touching
            // _speedValue.
            int stopEnemyMoveInt = 1;
            if(ConstantData.IsStopEnemyMove)
            {
                stopEnemyMoveInt = 0;
            }
            float result = moveSpeed * (_speedValue / 100f) * stopEnemyMoveInt;
            _moveController.UpdateCurrentMoveSpeed(result);
            // The animation controller gets the applied speed paired with the unmodified base move
            // speed.
            _animationController.UpdateAnimationSpeed(result, baseStat.moveSpeed);
        }

        public MealSize GetDropMealSize()
        {
            return mealSizeDrop;
        }

        public float GetMealDropChance()
        {
            return mealDropChance;
        }

        public ExpSize GetDropExpSize()
        {
            return (ExpSize)expSizeDrop;
        }

        public bool IsBoss()
        {
            return true;
        }
        #endregion

        private void ResetVariable()
        {
            // Outside gameplay the stats and speed keep whatever values they already had.
            if (ConstantData.currentGameState != GameState.GameplayState)
                return;
            _speedValue = Globals.DefaultEnemyPercentSpeed;
            // Rebuilding from baseStat on every reset stops the corruption multiplier from
            // compounding across re-enables.
            _currentStat = new EnemyStatStruct(baseStat);
            _currentStat.health *= (1 +
                                    DataManagerSystem.ItemDataManager.Instance
                                        .GetCorruptionDetail(CorruptionTypeEnum.BossMaxHp).GetCurrentCorruptionValue() /
                                    100f);
            UpdateMoveSpeed();
        }

        private void OnDisable()
        {
            // Cancels any pending slow restore so it cannot fire while the boss is disabled.
            LeanTweenHelper.CheckAndCancelLeanTween(_slowedLeanTweenId);
        }
    }
}
