/*
 * Holds the Revenger boss health and speed and reacts to hits and slows. Setup from the state
 * controller links the other controllers and resets the stats. Until Setup has run, OnEnable does
 * nothing, and ResetVariable does nothing outside gameplay. Health is base health raised by the
 * BossMaxHp corruption percentage. Each hit updates the boss health bar, then either enters Dead
 * or plays the hit sound and flash. Move speed is stored as a percentage in _speedValue and pushed
 * to the move and animation controllers through UpdateMoveSpeed.
 */
using CombatSystem;
using UnityEngine;
using Utilities;

namespace EnemiesSystem.Boss.Revenger
{
    public class RevengerStatusController : MonoBehaviour, IActor, IDebuffs
    {
        /// <summary>
        /// The source for _currentStat on reset. Its health is the base of the health bar fraction,
        /// and its moveSpeed is the animation reference speed.
        /// </summary>
        [SerializeField] private EntitySystem.EnemyStatStruct baseStat;
        /// <summary>
        /// A percentage that weakens slows: 25 cuts a slow's power by a quarter.
        /// </summary>
        [SerializeField] private float tenacityValue;
        [SerializeField] private EXPSystem.ExpSize expSizeDrop;
        [SerializeField] private MealSize mealSizeDrop;
        [SerializeField] private float mealDropChance;
        
        private RevengerStateController _stateController;
        private RevengerMoveController _moveController;
        private RevengerAttackController _attackController;
        private RevengerAnimationController _animationController;

        private EntitySystem.EnemyStatStruct _currentStat;
        
        /// <summary>
        /// Speed as a percentage; the effective move speed is moveSpeed * _speedValue / 100.
        /// </summary>
        private float _speedValue;
        private int _slowedLeanTweenId;
        
        public void Setup(
            RevengerStateController stateController,
            RevengerMoveController moveController,
            RevengerAttackController attackController,
            RevengerAnimationController animationController
        )
        {
            _stateController = stateController;
            _moveController = moveController;
            _attackController = attackController;
            _animationController = animationController;
            ResetVariable();
        }
        
        public void OnEnable()
        {
            // Before Setup has linked the controllers, there is nothing to reset; Setup does the
            // first reset itself.
            if (_stateController == null)
            {
                return;
            }
            ResetVariable();
        }
        
        public void ReceiveDamage(float damage)
        {
            // Hits on a dead boss are ignored, so they do not enter Dead again.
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
            _currentStat.health = CombatHelper.CalculateHpAfterDamaged(
                damage, 
                _currentStat.health, 
                EntityType.Enemy
                );
            
            // The bar gets the health as a fraction of the scaled maximum. 750 health with 1000
            // base health and BossMaxHp 50 gives 750 / 1500 = 0.5.
            MenuSystem.UIController.instance.UpdateBossHealthBar(
                _currentStat.health / (baseStat.health * (1f + DataManagerSystem.ItemDataManager.Instance.GetCorruptionDetail(ItemSystem.CorruptionSystem.CorruptionTypeEnum.BossMaxHp).GetCurrentCorruptionValue() / 100f))
            );
            
            if (IsDead())
            {
                SingletonMonoBehaviour<AudioSystem.AudioController>.Instance.PlayOneShotSfx(Globals.SfxAvengerBossDies, transform);
                _stateController.EnterState(BossState.Dead);
            }
            else
            {
                SingletonMonoBehaviour<AudioSystem.AudioController>.Instance.PlayOneShotSfx(Globals.SfxAvengerBossGetsHit, transform);
                _animationController.PlayTakeDamageFlash();
            }
        }
        
        #region DEBUFF
        
        public void SetStun(float stunDuration)
        {
            
        }
        
        public void SetBounce(float setBounceDistance)
        {
            
        }

        public void SetSlow(float setSlowPower, float duration)
        {
            // Tenacity lowers the slow: power 40 with tenacity 25 gives 40 * 0.75 = 30, which is
            // subtracted from DefaultEnemyPercentSpeed.
            float slowValue = setSlowPower * (1f - (tenacityValue / 100f));
            // A slow that tenacity reduces to zero or less, or one with no duration, has no
            // effect.
            if (slowValue <= 0 || duration <= 0)
            {
                return;
            }
            
            // A new slow replaces the old one: the old restore timer is cancelled and the new
            // duration starts.
            LeanTweenHelper.CheckAndCancelLeanTween(_slowedLeanTweenId);
            _speedValue = Utilities.Globals.DefaultEnemyPercentSpeed - slowValue;
            
            UpdateMoveSpeed();
        
            _slowedLeanTweenId = LeanTween.delayedCall(duration, () =>
            {
                _speedValue = Utilities.Globals.DefaultEnemyPercentSpeed;
                UpdateMoveSpeed();
            }).id;
        }

        public void SetSpeed(float speed)
        {
            _speedValue = speed;
        }
        
        #endregion

        #region GETTER
        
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
            // Applies the speed percentage but not the IsStopEnemyMove stop that UpdateMoveSpeed
            // applies.
            return _currentStat.moveSpeed * (_speedValue / 100f);
        }

        public void UpdateMoveSpeed()
        {
            float moveSpeed = _currentStat.moveSpeed;
            int multiplier = 1;
            // While enemies are globally stopped, the speed pushed out is 0.
            if (ConstantData.IsStopEnemyMove)
            {
                multiplier = 0;
            }
            var updatedMoveSpeed = moveSpeed * (_speedValue / 100f) * multiplier;
            
            _moveController.UpdateCurrentMoveSpeed(updatedMoveSpeed);
            // The base move speed goes along as the reference speed for the animation.
            _animationController.UpdateAnimationSpeed(updatedMoveSpeed, baseStat.moveSpeed);
        }

        public MealSize GetDropMealSize()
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

        #region HELPER
            
        private void ResetVariable()
        {
            // Outside gameplay, the stats are left unchanged.
            if (ConstantData.currentGameState != GameState.GameplayState)
            {
                return;
            }
            
            _speedValue = Globals.DefaultEnemyPercentSpeed;
            _currentStat = new EntitySystem.EnemyStatStruct(baseStat);
            // Health is scaled by the BossMaxHp corruption percentage: 1000 with 50 gives 1500.
            _currentStat.health = _currentStat.health * (1f + DataManagerSystem.ItemDataManager.Instance.GetCorruptionDetail(ItemSystem.CorruptionSystem.CorruptionTypeEnum.BossMaxHp).GetCurrentCorruptionValue() / 100f);
            UpdateMoveSpeed();
        }
        
        #endregion

        private void OnDisable()
        {
            // Cancels a pending slow restore so it does not fire while the object is disabled.
            LeanTweenHelper.CheckAndCancelLeanTween(_slowedLeanTweenId);
        }
    }
}
