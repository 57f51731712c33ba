/*
 * Holds the boss's live health, damage and move speed, and turns incoming damage and slows into
 * state changes and feedback. The state controller's Setup and every later enable reset the
 * current stats from baseStat. Health is scaled by the BossMaxHp corruption percentage, and the
 * resulting speed is pushed to the move and animation controllers. Damage lowers health through
 * CombatHelper and refreshes the boss health bar. It then either sends the state controller to
 * Dead or plays hit feedback. Slows are weakened by tenacity and expire through a delayed call;
 * stun and bounce have no effect.
 */
using CombatSystem;
using DataManagerSystem;
using EntitySystem;
using EXPSystem;
using Utilities;
using UnityEngine;
using ItemSystem.CorruptionSystem;
using AudioSystem;
using MenuSystem;

namespace EnemiesSystem.Boss.MassOfMadness
{
    public class MassOfMadnessStatusController : MonoBehaviour, IActor, IDebuffs
    {
        /// <summary>
        /// Unscaled stats, copied into _currentStat on each reset and also used as the base of max
        /// health for the health bar.
        /// </summary>
        [SerializeField] private EnemyStatStruct baseStat;
        /// <summary>
        /// Percentage that reduces incoming slows; at 100 or more a slow works out to zero or less
        /// and is ignored.
        /// </summary>
        [SerializeField] private float tenacityValue;

        [SerializeField] private ExpSize expSizeDrop;
        [SerializeField] private MealSize mealSizeDrop;
        [SerializeField] private float mealDropChance;

        private MassOfMadnessStateController _stateController;
        private MassOfMadnessMoveController _moveController;
        private MassOfMadnessAttackController _attackController;
        private MassOfMadnessAnimationController _animationController;
        private EnemyStatStruct _currentStat;

        /// <summary>
        /// Speed as a percentage, equal to Globals.DefaultEnemyPercentSpeed when unslowed and
        /// divided by 100 wherever it is applied.
        /// </summary>
        private float _speedValue;

        private int _slowedLeanTweenId;

        public void Setup(MassOfMadnessStateController stateController, MassOfMadnessMoveController moveController, MassOfMadnessAttackController attackController, MassOfMadnessAnimationController animationController)
        {
            _stateController = stateController;
            _moveController = moveController;
            _attackController = attackController;
            _animationController = animationController;

            ResetVariable();
        }

        /// <summary>
        /// On the first enable the references are still null and Setup performs the reset itself;
        /// later enables of the pooled boss reset here.
        /// </summary>
        public void OnEnable()
        {
            if (_stateController == null)
            {
                return;
            }

            ResetVariable();
        }

        public void ReceiveDamage(float damage)
        {
            // A dead boss ignores further damage, so Dead is entered only once.
            if (IsDead())
            {
                return;
            }

            CalculateDamageReceive(damage);
        }

        public bool CanTakeDamage()
        {
            return !IsDead();
        }

        private void CalculateDamageReceive(float damage)
        {
            _currentStat.health = CombatHelper.CalculateHpAfterDamaged(damage, _currentStat.health, EntityType.Enemy);
            // The bar fraction uses max health recomputed from the current corruption value; for
            // example, base 1000 with 50 corruption gives a max of 1500, so 750 health shows 0.5.
            UIController.instance.UpdateBossHealthBar(_currentStat.health / (baseStat.health * (1 + DataManagerSystem.ItemDataManager.Instance.GetCorruptionDetail(CorruptionTypeEnum.BossMaxHp).GetCurrentCorruptionValue() / 100f)));
            
            if (IsDead())
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMassOfMadnessDies, transform);
                _stateController.EnterState(BossState.Dead);
            }
            else
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxMassOfMadnessGetsHit, transform);
                _animationController.PlayTakeDamageFlash();
            }
        }

        public void SetStun(float stunDuration)
        {
            // n/a
        }

        public void SetBounce(float setBounceDistance)
        {
            // n/a
        }

        public void SetSlow(float setSlowPower, float duration)
        {
            // Example: slow 40 with tenacity 25 gives 40 × 0.75 = 30 points taken off the default
            // speed percentage.
            var currentSlowPower = ((setSlowPower) * (1f - (tenacityValue / 100f)));

            if (currentSlowPower <= 0f || duration <= 0f)
            {
                return;
            }

            // A new slow replaces the current one rather than stacking; cancelling the old timer
            // stops it from ending the new slow early.
            LeanTweenHelper.CheckAndCancelLeanTween(_slowedLeanTweenId);

            _speedValue = Utilities.Globals.DefaultEnemyPercentSpeed - currentSlowPower;
            UpdateMoveSpeed();

            _slowedLeanTweenId = LeanTween.delayedCall(duration, () =>
            {
                _speedValue = Utilities.Globals.DefaultEnemyPercentSpeed;
                UpdateMoveSpeed();
            }).id;
        }

        /// <summary>
        /// Only stores the value; it takes effect in movement on the next UpdateMoveSpeed call.
        /// </summary>
        public void SetSpeed(float speed)
        {
            _speedValue = speed;
        }

        private bool IsDead()
        {
            // Zero or negative health counts as dead.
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

        /// <summary>
        /// Unlike UpdateMoveSpeed, this ignores ConstantData.IsStopEnemyMove.
        /// </summary>
        public float GetCurrentMoveSpeed()
        {
            return _currentStat.moveSpeed * (_speedValue / 100f);
        }

        public void UpdateMoveSpeed()
        {
            var tempMoveSpeed = _currentStat.moveSpeed;
            // The global stop flag becomes a 0 or 1 multiplier; for example, moveSpeed 4 at speed
            // value 70 gives 2.8, or 0 while enemies are stopped.
            var isStopMove = ConstantData.IsStopEnemyMove ? 0 : 1;
            var newMoveSpeed = tempMoveSpeed * (_speedValue / 100f) * isStopMove;
            _moveController.UpdateCurrentMoveSpeed(newMoveSpeed);
            _animationController.UpdateAnimationSpeed(newMoveSpeed, baseStat.moveSpeed);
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
            return expSizeDrop;
        }

        public bool IsBoss()
        {
            return true;
        }

        private void ResetVariable()
        {
            // Outside the gameplay state the reset is skipped and the stats keep their previous
            // values.
            if (ConstantData.currentGameState != GameState.GameplayState) return;

            _speedValue = Globals.DefaultEnemyPercentSpeed;
            _currentStat = new EnemyStatStruct(baseStat);

            // Corruption is a percentage added to max health; 20 gives × 1.2.
            _currentStat.health *= (1 + DataManagerSystem.ItemDataManager.Instance.GetCorruptionDetail(CorruptionTypeEnum.BossMaxHp).GetCurrentCorruptionValue() / 100f);

            UpdateMoveSpeed();
        }

        /// <summary>
        /// Cancels a pending slow expiry so it cannot fire while the boss is pooled; speed is reset
        /// on the next enable anyway.
        /// </summary>
        private void OnDisable()
        {
            LeanTweenHelper.CheckAndCancelLeanTween(_slowedLeanTweenId);
        }
    }
}
