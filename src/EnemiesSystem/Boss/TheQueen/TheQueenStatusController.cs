/*
 * Holds the Queen boss's stats, health and slow state, and reacts to damage. Setup from the state
 * controller stores references and resets stats. Each later enable resets them again, but only
 * during gameplay. Damage lowers health, updates the boss health bar and either plays a hit flash
 * or sends the state controller into Dead. Slows and speed changes are kept as a percentage and
 * passed to the move controller and animation controller together.
 */
using CombatSystem;
using UnityEngine;

namespace EnemiesSystem.Boss.TheQueen
{
    public class TheQueenStatusController : MonoBehaviour, IActor, IDebuffs
    {
        [SerializeField] private EntitySystem.EnemyStatStruct baseStat;

        private TheQueenStateController _stateController;
        private TheQueenMoveController _moveController;
        private TheQueenAnimationController _animationController;

        /// <summary>
        /// A working copy rebuilt from baseStat on each reset, so damage never changes the
        /// serialized base values.
        /// </summary>
        private EntitySystem.EnemyStatStruct _currentStat;

        [SerializeField] private float tenacityValue;
        /// <summary>
        /// Speed as a percentage, where DefaultEnemyPercentSpeed is normal speed. Slows subtract
        /// from it.
        /// </summary>
        private float _speedValue;
        private int _slowedLeanTweenId;

        [SerializeField] private EXPSystem.ExpSize expSizeDrop;
        [SerializeField] private Utilities.MealSize mealSizeDrop;
        [SerializeField] private float mealDropChance;

        private TheQueenAttackController _attackController;
        
        public void Setup(TheQueenStateController stateController,
            TheQueenMoveController moveController,
            TheQueenAttackController attackController,
            TheQueenAnimationController animationController)
        {
            _stateController = stateController;
            _moveController = moveController;
            _attackController = attackController;
            _animationController = animationController;
            ResetVariable();
        }
        
        public void OnEnable()
        {
            // Skips the enable that happens before Setup, when the references it needs are not yet
            // assigned.
            if (_stateController == null) return;
            ResetVariable();
        }

        #region Take damage and Debuffs
        
        public void ReceiveDamage(float damage)
        {
            // Once health reaches zero, further hits are ignored, so the Dead state is entered
            // only once.
            if (IsDead()) return;
            CalculateDamageReceive(damage);
        }

        public bool CanTakeDamage()
        {
            return !IsDead();
        }

        private void CalculateDamageReceive(float damage)
        {
            // Health after damage is worked out by the shared combat helper for enemy entities.
            _currentStat.health = CombatHelper.CalculateHpAfterDamaged(damage,
                _currentStat.health, EntityType.Enemy);
            
            //Update health bar
            MenuSystem.UIController.instance.UpdateBossHealthBar(_currentStat.health / (baseStat.health  * (1f + DataManagerSystem.ItemDataManager.Instance
                .GetCorruptionDetail(ItemSystem.CorruptionSystem.CorruptionTypeEnum.BossMaxHp)
                .GetCurrentCorruptionValue() / 100f)));

            //Play damage animation
            if (IsDead())
            {
                AudioSystem.AudioController.Instance.PlayOneShotSfx(Utilities.Globals.SfxAntQueenBossDies,transform);
                _stateController.EnterState(BossState.Dead);
            }
            else
            {
                AudioSystem.AudioController.Instance.PlayOneShotSfx(Utilities.Globals.SfxAntQueenBossGetsHit,transform);
                _animationController.PlayTakeDamageFlash();
            }
        }

        /// <summary>
        /// Stun has no effect on this boss.
        /// </summary>
        public void SetStun(float stunDuration)
        {
        }

        /// <summary>
        /// Bounce has no effect on this boss.
        /// </summary>
        public void SetBounce(float setBounceDistance)
        {
        }

        public void SetSlow(float setSlowPower, float duration)
        {
            // Tenacity reduces the slow by a percentage: a slow power of 40 with a tenacity of 25
            // becomes 30. A tenacity of 100 or more cancels the slow entirely.
            var calSetSlowPower = setSlowPower * (1 - (tenacityValue / 100));
            if (calSetSlowPower <= 0 || duration <= 0)
                return;
            
            // A new slow replaces the old one instead of stacking, and its timer starts over.
            Utilities.LeanTweenHelper.CheckAndCancelLeanTween(_slowedLeanTweenId);
            _speedValue = Utilities.Globals.DefaultEnemyPercentSpeed - calSetSlowPower;

            UpdateMoveSpeed();

            _slowedLeanTweenId = LeanTween.delayedCall(duration, () =>
            {
                _speedValue = Utilities.Globals.DefaultEnemyPercentSpeed;
                UpdateMoveSpeed();
            }).id;
        }

        public void SetSpeed(float speed)
        {
            // Only stores the value; it takes effect on the next UpdateMoveSpeed call.
            _speedValue = speed;
        }

        #endregion

        #region Getter and Setter

        private bool IsDead()
        {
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
            // Unlike UpdateMoveSpeed, this ignores the global stop-move flag.
            return _currentStat.moveSpeed * (_speedValue / 100);
        }

        public void UpdateMoveSpeed()
        {
            var moveSpeed = _currentStat.moveSpeed;

            var multiplierForSlow = 1;
            if (Utilities.ConstantData.IsStopEnemyMove)
            {
                multiplierForSlow = 0;
            }

            // For example, a moveSpeed of 4 at a speed value of 70 gives 2.8, and the global
            // stop-move flag turns it into 0.
            var currentMoveSpeed = moveSpeed * (_speedValue / 100) * multiplierForSlow;
            _moveController.UpdateCurrentMoveSpeed(currentMoveSpeed);
            // The animation rate follows the ratio of current speed to unslowed base speed.
            _animationController.UpdateAnimationSpeed(currentMoveSpeed, baseStat.moveSpeed);
        }

        public Utilities.MealSize GetDropMealSize()
        {
            return mealSizeDrop;
        }

        public float GetMealDropChance()
        {
            return mealDropChance;
        }
        
        public EXPSystem.ExpSize GetDropExpSize()
        {
            return expSizeDrop;
        }

        public bool IsBoss()
        {
            return true; 
        }

        #endregion

        private void ResetVariable()
        {
            // Outside the gameplay state stats are not reset, because the reset reads corruption
            // data and pushes speeds to the other controllers.
            if (Utilities.ConstantData.currentGameState != Utilities.GameState.GameplayState)
                return;
            
            _speedValue = Utilities.Globals.DefaultEnemyPercentSpeed;
            _currentStat = new EntitySystem.EnemyStatStruct(baseStat);

            // Maximum health is scaled by one plus the boss maximum HP corruption value divided by
            // 100.
            _currentStat.health *= (1f + DataManagerSystem.ItemDataManager.Instance
                .GetCorruptionDetail(ItemSystem.CorruptionSystem.CorruptionTypeEnum.BossMaxHp)
                .GetCurrentCorruptionValue() / 100);
            
            UpdateMoveSpeed();
        }

        private void OnDisable()
        {
            // Cancels a pending slow restore so it cannot fire on a disabled or reused instance.
            Utilities.LeanTweenHelper.CheckAndCancelLeanTween(_slowedLeanTweenId);
        }
    }
}
