/*
 * Holds the vampire boss's health and speed, and applies damage and slows to them. ResetVariable
 * runs from Setup and on every later enable, but only during gameplay. It copies the base stats,
 * scales health by the boss-max-HP corruption percentage and resets the speed percentage. Incoming
 * damage goes through CombatHelper and refreshes the boss health bar. The boss then either enters
 * Dead through the state controller or flashes and plays a hit sound. Slows lower the speed
 * percentage for a while, and UpdateMoveSpeed pushes the effective speed to the move and animation
 * controllers.
 */
using Assets.Scripts.CollectSystem;
using AudioSystem;
using CombatSystem;
using DataManagerSystem;
using EntitySystem;
using EXPSystem;
using ItemSystem;
using MenuSystem;
using PlayerSystem;
using UnityEngine;
using Utilities;

namespace EnemiesSystem.Boss.Vampire
{
    public class VampireStatusController : MonoBehaviour, IActor, IDebuffs
    {
        [SerializeField] private EnemyStatStruct baseStat;
        [SerializeField] private float tenacityValue;

        [SerializeField] private ExpSize expSizeDrop;
        [SerializeField] private MealSize mealSizeDrop;
        [SerializeField] private float mealDropChance;

        private VampireStateController _stateController;
        private VampireMoveController _moveController;
        private VampireAttackController _attackController;
        private VampireAnimationController _animationController;

        /// <summary>
        /// Live copy of baseStat; its health is what damage reduces.
        /// </summary>
        private EnemyStatStruct _currentStat;
        /// <summary>
        /// Speed as a percentage; effective speed is moveSpeed × this / 100.
        /// </summary>
        private float _speedValue;
        /// <summary>
        /// Id of the pending call that ends the current slow.
        /// </summary>
        private int _slowedLeanTweenId;

        public void Setup(VampireStateController stateController, VampireMoveController moveController, VampireAttackController attackController, VampireAnimationController animationController)
        {
            _stateController = stateController;
            _moveController = moveController;
            _attackController = attackController;
            _animationController = animationController;

            ResetVariable();
        }

        public void OnEnable()
        {
            // Skips the first enable, which comes before Setup; Setup performs the reset itself.
            if (_stateController == null) return;

            ResetVariable();
        }

        private void ResetVariable()
        {
            // Outside gameplay, the stats are left as they are.
            if (ConstantData.currentGameState != GameState.GameplayState) return;
            _speedValue = Globals.DefaultEnemyPercentSpeed;

            _currentStat = new EnemyStatStruct(baseStat);


            // Corruption 25 gives a factor of 1.25, so base health 1000 becomes 1250.
            float increasePercent = 1f + (ItemDataManager.Instance.GetCorruptionDetail(ItemSystem.CorruptionSystem.CorruptionTypeEnum.BossMaxHp)
                .GetCurrentCorruptionValue() / 100f);

            _currentStat.health *= increasePercent;
            UpdateMoveSpeed();
        }

        private void OnDisable()
        {
            // Cancels a pending slow recovery. The speed percentage is restored by ResetVariable
            // on the next enable.
            LeanTweenHelper.CheckAndCancelLeanTween(_slowedLeanTweenId);
        }

        public void ReceiveDamage(float damage)
        {
            // Once health reaches zero, further hits are ignored, so this path enters Dead only
            // once per life.
            if (IsDead()) return;
            CalculateDamageReceive(damage);
        }

        public bool CanTakeDamage()
        {
            return !IsDead();
        }

        private void CalculateDamageReceive(float damage)
        {
            _currentStat.health =
                CombatHelper.CalculateHpAfterDamaged(damage, _currentStat.health, EntityType.Enemy);

            // Maximum health is recomputed from the base stat and the current corruption on every
            // hit. Health 625 against a 1250 maximum gives a half-full bar.
            float maxHealth = baseStat.health * (1f + ItemDataManager.Instance.GetCorruptionDetail(ItemSystem.CorruptionSystem.CorruptionTypeEnum.BossMaxHp)
                .GetCurrentCorruptionValue() / 100f);
            UIController.instance.UpdateBossHealthBar(_currentStat.health / maxHealth);

            if (IsDead())
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxVampireBossDies, transform);
                _stateController.EnterState(BossState.Dead);
            }
            else
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxVampireBossGetsHit, transform);
                _animationController.PlayTakeDamageFlash();
            }
        }

        public void SetStun(float stunDuration)
        {
        }

        public void SetBounce(float setBounceDistance)
        {
        }

        /// <summary>
        /// Tenacity reduces the slow: power 40 with tenacity 25 gives 40 × 0.75 = 30, subtracted
        /// from the default percentage. A non-positive result or duration is ignored, and tenacity
        /// of 100 or more cancels any slow. A new slow cancels the previous timer, so slows replace
        /// each other rather than stacking.
        /// </summary>
        public void SetSlow(float setSlowPower, float duration)
        {
            float currentValue = (float)setSlowPower * (1 - (tenacityValue / 100));

            if (currentValue <= 0f)
                return;

            if (duration <= 0)
                return;

            LeanTweenHelper.CheckAndCancelLeanTween(_slowedLeanTweenId);

            _speedValue = Globals.DefaultEnemyPercentSpeed - currentValue;
            UpdateMoveSpeed();

            _slowedLeanTweenId = LeanTween.delayedCall((float)duration, () =>
            {
                _speedValue = Globals.DefaultEnemyPercentSpeed;
                UpdateMoveSpeed();
            }).id;
        }

        /// <summary>
        /// Only stores the percentage; the move and animation controllers see it at the next
        /// UpdateMoveSpeed.
        /// </summary>
        public void SetSpeed(float speed)
        {
            _speedValue = speed;
        }

        private bool IsDead()
        {
            return GetCurrentHp() <= 0;
        }

        private float GetCurrentHp()
        {
            return _currentStat.health;
        }

        /// <summary>
        /// Effective speed, for example moveSpeed 4 at 70 percent gives 2.8.
        /// </summary>
        public float GetCurrentMoveSpeed()
        {
            return _currentStat.moveSpeed * (_speedValue / 100.0f);
        }

        /// <summary>
        /// Scales the given value by the current percentage and pushes the result without changing
        /// _speedValue. Unlike UpdateMoveSpeed, it does not apply the global stop flag.
        /// </summary>
        public void SetSpeedValue(float value)
        {
            float multiplier = value * (_speedValue / 100.0f);

            _moveController.UpdateCurrentMoveSpeed(multiplier);
            _animationController.UpdateAnimationSpeed(multiplier, baseStat.moveSpeed);
        }

        public void UpdateMoveSpeed()
        {
            float speed = _currentStat.moveSpeed;
            int multi = 1;
            // While the global stop flag is set, the multiplier of 0 freezes movement and sends 0
            // to the animation speed.
            if (ConstantData.IsStopEnemyMove) multi = 0;
            float calculated = speed * (_speedValue / 100.0f) * multi;
            _moveController.UpdateCurrentMoveSpeed(calculated);
            _animationController.UpdateAnimationSpeed(calculated, baseStat.moveSpeed);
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
    }
}
