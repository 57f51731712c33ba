/*
 * Holds the boss's live stats and reacts to combat effects. ResetVariable rebuilds health from
 * baseStat, scales it by the BossMaxHp corruption value and reapplies speed. It runs on Setup and
 * on each later enable, but only during gameplay. ReceiveDamage lowers health, updates the boss
 * health bar, and either hands death to the state controller or plays hit feedback. Bounce and
 * slow are weakened by tenacityValue, and slows restore speed through a LeanTween timer.
 */
using AudioSystem;
using CombatSystem;
using EntitySystem;
using EXPSystem;
using ItemSystem.CorruptionSystem;
using MenuSystem;
using PlayerSystem;
using UnityEngine;
using DataManagerSystem;
using Utilities;

namespace EnemiesSystem.Boss.Puppeteer
{
    public class PuppeteerStatusController : MonoBehaviour , IActor, IDebuffs
    {
        [SerializeField] private EnemyStatStruct baseStat;
        [SerializeField] private float tenacityValue;

        [SerializeField] private ExpSize expSizeDrop;
        [SerializeField] private MealSize mealSizeDrop;
        [SerializeField] private float mealDropChance;

        private PuppeteerStateController _stateController;
        private PuppeteerMoveController _moveController;
        private PuppeteerAttackController _attackController;
        private PuppeteerAnimationController _animationController;
        
        private EnemyStatStruct _currentStat;
        private float _speedValue;
        private int _slowedLeanTweenId;
        
        public void Setup(PuppeteerStateController stateController, PuppeteerMoveController moveController, PuppeteerAttackController attackController,
            PuppeteerAnimationController animationController)
        {
            _stateController = stateController;
            _moveController = moveController;
            _attackController = attackController;
            _animationController = animationController;
            
            SingletonMonoBehaviour<AudioController>.Instance.PlayOneShotSfx(Globals.SfxPuppeteerBossParades,transform);
            
            ResetVariable();
        }

        public void OnEnable()
        {
            // Skips the first enable, which happens before Setup has run; later enables from pool
            // reuse reset the stats.
            if (_stateController == null)
            {
                return;
            }
            
            ResetVariable();
        }

        public void ReceiveDamage(float damage)
        {
            // Once health is at or below zero further damage is ignored, so Dead is entered only
            // on the hit that crosses zero.
            if (CanTakeDamage() == false) { return; }
            
            CalculateDamageReceive(damage);
        }

        public bool CanTakeDamage()
        {
            return IsDead() == false;
        }

        private void CalculateDamageReceive(float damage)
        {
            _currentStat.health = CombatHelper.CalculateHpAfterDamaged(damage, _currentStat.health, EntityType.Enemy);
            
            // Divides by the same scaled maximum that ResetVariable applies, so a full-health boss
            // shows 1. Base 1000 with a corruption value of 100 gives a maximum of 2000, and 500
            // health then shows 0.25.
            UIController.instance.UpdateBossHealthBar(_currentStat.health / (baseStat.health * 
                                                                            (1 + ItemDataManager.Instance.GetCorruptionDetail(CorruptionTypeEnum.BossMaxHp).GetCurrentCorruptionValue() / 100)));
            
            if (IsDead())
            {
                SingletonMonoBehaviour<AudioController>.Instance.PlayOneShotSfx(Globals.SfxPuppeteerBossDies,transform);
                
                _stateController.EnterState(BossState.Dead);
            }
            else
            {
                SingletonMonoBehaviour<AudioController>.Instance.PlayOneShotSfx(Globals.SfxPuppeteerBossGetsHit,transform);
                _animationController.PlayTakeDamageFlash();
            }
        }
        
        public void SetStun(float stunDuration)
        {
            // NOT APPLICABLE
        }

        public void SetBounce(float setBounceDistance)
        {
            // Bounce is ignored while the attack controller reports an attack in progress.
            if (_attackController.GetIsAttacking())
            {
                return;
            }
            
            // Tenacity is a percentage reduction: distance 4 with tenacity 25 gives 3. A tenacity
            // of 100 or more makes the result zero or negative, and the bounce is skipped.
            var resultValue = setBounceDistance * (1 - (tenacityValue / 100));

            if (resultValue <= 0)
            {
                return;
            }
            
            _moveController.HandleBounce(resultValue);
        }

        public void SetSlow(float setSlowPower, float duration)
        {
            // Slow power 30 with tenacity 50 gives 15, so speed drops 15 points below the default
            // percentage.
            var resultValue = setSlowPower * (1 - (tenacityValue / 100));

            if (resultValue <= 0 || duration <= 0)
            {
                return;
            }
            
            // A new slow replaces the old one by cancelling its pending restore, so only the
            // latest duration applies.
            LeanTweenHelper.CheckAndCancelLeanTween(_slowedLeanTweenId);
            
            _speedValue = Globals.DefaultEnemyPercentSpeed - resultValue;
            UpdateMoveSpeed();
            
            // When the timer ends, speed returns to the default percentage, not to any value set
            // through SetSpeed.
            _slowedLeanTweenId = LeanTween.delayedCall(duration, () =>
            {
                _speedValue = Globals.DefaultEnemyPercentSpeed;
                UpdateMoveSpeed();
            }).id;
        }

        public void SetSpeed(float speed)
        {
            // Only stores the value; it takes effect at the next UpdateMoveSpeed call.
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

        public void UpdateMoveSpeed()
        {
            var baseValue = _currentStat.moveSpeed;

            // ConstantData.IsStopEnemyMove freezes the boss by zeroing the speed.
            var stopFactorValue = 1;
            if (ConstantData.IsStopEnemyMove)
            {
                stopFactorValue = 0;
            }
            
            // _speedValue is a percentage: moveSpeed 2 at 85 gives 1.7. Animation speed is then
            // set from this result relative to the base move speed.
            var result = baseValue * (_speedValue / 100) * stopFactorValue;
            
            _moveController.UpdateCurrentMoveSpeed(result);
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
            return expSizeDrop;
        }

        public bool IsBoss()
        {
            return true;
        }

        private void ResetVariable()
        {
            // Outside GameplayState the stats are left as they were.
            if (ConstantData.currentGameState != GameState.GameplayState)
            {
                return;
            }
            
            _speedValue = Globals.DefaultEnemyPercentSpeed;
            _currentStat = new EnemyStatStruct(baseStat);
            // Maximum health is scaled by the BossMaxHp corruption value, matching the health
            // bar's divisor.
            _currentStat.health *= 1 + ItemDataManager.Instance.GetCorruptionDetail(CorruptionTypeEnum.BossMaxHp).GetCurrentCorruptionValue() / 100;
            
            UpdateMoveSpeed();
        }
        
        private void OnDisable()
        {
            // Drops any pending slow restore so it does not fire on a disabled or reused instance.
            LeanTweenHelper.CheckAndCancelLeanTween(_slowedLeanTweenId);
        }
    }
}
