/*
 * Holds health, speed and debuff state for a mocking enemy that implements the actor and debuff
 * interfaces. Setup copies settings from the state controller's data, builds current stats from
 * the base stat with corruption bonuses, and pushes damage and speed to the attack, move and
 * animation components. Running enemies flip between running and normal speed on a repeating
 * invoke. Stun and slow are scaled down by tenacity, ended by stored LeanTween delayed calls, and
 * cancelled in OnDisable. Damage reduces health through a shared helper and moves the state
 * controller to Dead once health reaches zero.
 */
using AudioSystem;
using CombatSystem;
using ItemSystem.CorruptionSystem;
using DataManagerSystem;
using EntitySystem;
using UnityEngine;
using Utilities;

namespace EnemiesSystem
{
    public class EnemyMockingStatusController : MonoBehaviour, IActor, IDebuffs
    {
        #region Show in Editor

        /// <summary>
        /// These values are not set in the Inspector; Setup copies them from the state controller's
        /// data and ResetVariable clears them.
        /// </summary>
        private EnemyMoveBehaviorEnum _moveBehaviorType;

        private EnemyStatStruct _baseStat;
        [Header("For running behavior")]
        private float _runningSpeedMultiplier = 1f;
        private float _runningSpeedSwitchRate;

        [Space]
        private float _tenacityValue;

        [Header("Enemy type")]
        private NormalEnemyType _normalEnemyType;

        #endregion

        #region Components

        private EnemyMockingStateController _stateController;
        private EnemyMockingAttackController _attackController;
        private EnemyMockingMoveBehavior _moveBehavior;
        private EnemyAnimationController _animationController;

        #endregion

        #region Variables

        private EnemyStatStruct _currentStat;

        /// <summary>
        /// Multiplier currently applied to speed: the running multiplier while running, otherwise
        /// 1.
        /// </summary>
        private float _runningMultiplier = 1f;
        /// <summary>
        /// Speed as a percentage of the stat move speed. It starts at
        /// Globals.DefaultEnemyPercentSpeed and is lowered by slows.
        /// </summary>
        private float _speedValue;
        private bool _isRunning;

        /// <summary>
        /// Ids of the pending end-of-debuff delayed calls, kept so a new debuff or a disable can
        /// cancel them.
        /// </summary>
        private int _stunnedLeanTweenId;
        private int _slowedLeanTweenId;

        #endregion

        #region Setup Method

        public void Setup(EnemyMockingStateController stateController, EnemyMockingAttackController attackController,
            EnemyMockingMoveBehavior moveBehavior, EnemyAnimationController animationController)
        {
            _stateController = stateController;
            _attackController = attackController;
            _moveBehavior = moveBehavior;
            _animationController = animationController;

            // reference variables are not copied. changes to variables on the data object will be reflected in all objects referencing that data object
            var data = stateController.GetData();

            _moveBehaviorType = data.moveBehaviorType;

            _baseStat = data.baseStat;

            _runningSpeedMultiplier = data.runningSpeedMultiplier;
            _runningSpeedSwitchRate = data.runningSpeedSwitchRate;

            _tenacityValue = data.tenacityValue;

            _normalEnemyType = data.normalEnemyType;

            // Runs after all data fields are copied, since it builds stats from _baseStat and the
            // running multiplier.
            SetupVariable();

            if (_moveBehaviorType == EnemyMoveBehaviorEnum.Running)
            {
                // The first call fires immediately and flips _isRunning. After a fresh component
                // it goes false to true, so the enemy starts at running speed. After OnDisable,
                // which leaves it true, it goes to false, so the enemy starts at normal speed.
                InvokeRepeating(nameof(SwitchRunningPattern), 0, _runningSpeedSwitchRate);
            }
        }

        #endregion

        #region Override Methods

        public void ReceiveDamage(float damage)
        {
            // Damage after death is ignored, so death sound and the Dead state trigger only once.
            if(IsDead()) return;
            
            CalculateDamageReceive(damage);
        }

        public bool CanTakeDamage()
        {
            return !IsDead();
        }

        #endregion

        #region Combat Method

        private void CalculateDamageReceive(float damage)
        {
            // Health is computed by the shared helper; at zero or below the enemy enters Dead,
            // otherwise it plays the hit sound and flash.
            _currentStat.health =
                CombatHelper.CalculateHpAfterDamaged(damage,_currentStat.health, EntityType.Enemy);

            if (IsDead())
            {
                AudioController.Instance.PlayOneShotDeadSfx(_normalEnemyType, transform);

                _stateController.EnterState(EnemyMockingState.Dead);
            }
            else
            {
                AudioController.Instance.PlayOneShotSfx(Globals.SfxEnemiesGetsHit, transform);

                _animationController.PlayTakeDamageFlash();
            }
        }

        #endregion

        #region Move Method

        public void SwitchRunningPattern()
        {
            _isRunning = !_isRunning;

            _runningMultiplier = _isRunning ? _runningSpeedMultiplier : 1;

            UpdateMoveSpeed();
        }

        #endregion

        #region Debuffs Methods

        /// <summary>
        /// total tenacity will mitigate debuffs received by enemies
        /// </summary>
        /// <returns></returns>
        private float GetTotalTenacity()
        {
            var corruptionPercentage = ItemDataManager.Instance.GetCorruptionDetail(CorruptionTypeEnum.MonsterTenacity)
                .GetCurrentCorruptionValue();
            // Corruption raises tenacity by a percentage, and the result is clamped to 0-100. For
            // example, tenacity 40 with corruption 50 gives 60.
            var total = Mathf.Clamp(_tenacityValue * (1 + corruptionPercentage / 100), 0, 100);

            return total;
        }

        /// <summary>
        /// enemy will stop move (exclude bounce effect) and disable attack behavior and change color as visual stunned effect
        /// </summary>
        /// <param name="stunDuration"></param>
        public void SetStun(float stunDuration)
        {
            // For example, a 2 s stun with tenacity 60 lasts 0.8 s. With tenacity 100 the duration
            // is 0 and the stun is skipped.
            var totalDuration = stunDuration * (1 - GetTotalTenacity() / 100);
            if (totalDuration <= 0) return;

            // A new stun replaces a pending one, so only the latest end callback fires.
            LeanTweenHelper.CheckAndCancelLeanTween(_stunnedLeanTweenId);

            _stateController.EnterState(EnemyMockingState.Idle);

            _animationController.SetActiveAnimation(false);
            _animationController.SetEnableFlip(false);

            // start stunned duration, event set can move again and set false on stunned visual effect at completed time
            _stunnedLeanTweenId = LeanTween.delayedCall(totalDuration, () =>
            {
                // On expiry the enemy always enters Move, whatever state it had before the stun.
                _stateController.EnterState(EnemyMockingState.Move);

                _animationController.SetActiveAnimation(true);
                _animationController.SetEnableFlip(true);
            }).id;
            
            // duration sprite color
            ColorUtility.TryParseHtmlString("#FF9C00", out var stunnedColor);
            // The tint lasts as long as the stun.
            _animationController.SetColor(stunnedColor, totalDuration);
        }

        /// <summary>
        /// enemy will instantly bounce to other direction
        /// </summary>
        /// <param name="setBounceDistance"></param>
        public void SetBounce(float setBounceDistance)
        {
            // The distance is checked before tenacity is applied, so full tenacity still calls
            // HandleBounce with a distance of 0.
            if (setBounceDistance <= 0) return;

            _moveBehavior.HandleBounce(setBounceDistance * (1 - GetTotalTenacity() / 100), 0f);
        }

        /// <summary>
        /// enemy will updload move speed and change sprite color as slowed visual effect debuff
        /// </summary>
        /// <param name="setSlowPower"></param>
        /// <param name="duration"></param>
        public void SetSlow(float setSlowPower, float duration)
        {
            var totalDuration = duration * (1 - GetTotalTenacity() / 100);
            
            if (setSlowPower <= 0 || totalDuration <= 0) return;

            LeanTweenHelper.CheckAndCancelLeanTween(_slowedLeanTweenId);
            // Both duration and slow power shrink with tenacity. Each slow is computed from the
            // default percentage, so slows replace rather than stack. For example, power 30 with
            // tenacity 50 lowers the speed percentage by 15.
            _speedValue = Globals.DefaultEnemyPercentSpeed - setSlowPower * (1 - GetTotalTenacity() / 100);

            UpdateMoveSpeed();

            // start duration, event set speed back to default and set false on slowed visual effect at completed time
            _slowedLeanTweenId = LeanTween.delayedCall(totalDuration, () =>
            {
                _speedValue = Globals.DefaultEnemyPercentSpeed;
                UpdateMoveSpeed();
            }).id;

            // duration sprite color
            ColorUtility.TryParseHtmlString("#00BCE0", out var slowedColor);
            _animationController.SetColor(slowedColor, totalDuration);
        }

        /// <summary>
        /// Does not cancel a pending slow, whose end callback will later restore the default
        /// percentage.
        /// </summary>
        public void SetSpeed(float speed)
        {
            _speedValue = speed;
            UpdateMoveSpeed();
        }
        #endregion

        #region Getter / Setter

        private bool IsDead()
        {
            return _currentStat.health <= 0;
        }

        public void SetStat(EnemyStatStruct statStruct)
        {
            // Corruption is applied on top of the given stat. Damage and move speed are not pushed
            // out here; the caller must call UpdateCurrentDamage and UpdateMoveSpeed.
            _currentStat = statStruct;
            SetCorruption();
        }

        public void UpdateCurrentDamage()
        {
            _attackController.UpdateCurrentDamage(_currentStat.damage);
        }

        public void UpdateMoveSpeed()
        {
            var baseSpeed = _currentStat.moveSpeed;
            var isStopOn = ConstantData.IsStopEnemyMove ? 0 : 1;
            // For example, move speed 4 at 50% gives 2, and a running multiplier of 1.5 makes it
            // 3. The global stop flag forces 0.
            var currentMoveSpeed = baseSpeed * (_speedValue / 100) * isStopOn;

            _moveBehavior.UpdateCurrentMoveSpeed(currentMoveSpeed * _runningMultiplier);
            _animationController.UpdateAnimationSpeed(currentMoveSpeed * _runningMultiplier);
        }

        public bool IsBoss()
        {
            return false;
        }

        #endregion

        #region Reset Method

        private void SetupVariable()
        {
            // Stats are rebuilt from the base stat, corruption is applied once, and the results
            // are pushed to the attack and move components in that order.
            _speedValue = Globals.DefaultEnemyPercentSpeed;

            if (_moveBehaviorType == EnemyMoveBehaviorEnum.Running)
            {
                _runningMultiplier = _runningSpeedMultiplier;
            }

            _currentStat = new EnemyStatStruct(_baseStat);

            SetCorruption();
            UpdateCurrentDamage();
            UpdateMoveSpeed();
        }

        /// <summary> only update health and damage to increase hardness difficulty</summary>
        private void SetCorruption()
        {
            // Multiplies the current values, so each call compounds. For example, health 100 with
            // 20% becomes 120. Callers apply it once to a freshly set stat.
            var maxHealthCorruptionPercentage = ItemDataManager.Instance.GetCorruptionDetail(CorruptionTypeEnum.MonsterMaxHp).GetCurrentCorruptionValue();
            _currentStat.health *= (1 + maxHealthCorruptionPercentage / 100);

            var damageCorruptionPercentage = ItemDataManager.Instance.GetCorruptionDetail(CorruptionTypeEnum.MonsterDamage).GetCurrentCorruptionValue();
            _currentStat.damage *= (1 + damageCorruptionPercentage / 100);
        }

        private void ResetVariable()
        {
            // Clears copied data only; _speedValue and _currentStat are rebuilt by SetupVariable
            // on the next Setup.
            _moveBehaviorType = EnemyMoveBehaviorEnum.Normal;
            _baseStat = default;
            _runningMultiplier = 1;
            _runningSpeedSwitchRate = 0;
            _tenacityValue = 0;
            _normalEnemyType = NormalEnemyType.Rat;
        }

        private void OnDisable()
        {
            // Pending debuff end callbacks are cancelled so they cannot fire on a pooled, disabled
            // object.
            LeanTweenHelper.CheckAndCancelLeanTween(_stunnedLeanTweenId);
            LeanTweenHelper.CheckAndCancelLeanTween(_slowedLeanTweenId);
            // Returns animation speed to the plain stat move speed, without slow or running
            // multipliers.
            _animationController.UpdateAnimationSpeed(_currentStat.moveSpeed);

            // CancelInvoke stops the running toggle. _isRunning is left true, which decides the
            // first toggle after the next Setup.
            _isRunning = true;
            CancelInvoke();

            ResetVariable();
        }

        #endregion
    }
}
