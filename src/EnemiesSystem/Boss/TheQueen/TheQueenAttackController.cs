/*
 * Picks the queen's moves while she is in the Alert state. Each frame, it deals a contact hit with
 * knockback when the player is within melee range and off cooldown, and it starts the next move of
 * attackPattern once a move has been queued. Setup gathers the four attack components on the same
 * object, registers them in a fixed order and hands each one this controller and the animation
 * controller. A move ends by calling SetNextAttack, which advances the pattern and queues the
 * following move, so after the first PrepareExecute the pattern repeats in a loop.
 */
using System.Collections.Generic;
using Utilities;

namespace EnemiesSystem.Boss.TheQueen
{
    using CombatSystem;
    using PlayerSystem;
    using UnityEngine;
    
    public class TheQueenAttackController : MonoBehaviour, IAttackController
    {
        [SerializeField]
        private TheQueenAttackEnum[] attackPattern;
        
        private readonly List<IAttackBehavior> _attackBehaviorList = new();

        private TheQueenAcidSplashAttack _acidSplashAttack;
        private TheQueenAcidEruptAttack _acidEruptAttack;
        private TheQueenShockWaveAttack _shockWaveAttack;
        private TheQueenBombSpawnAttack _bombSpawnAttack;
        
        private TheQueenStateController _stateController;
        private TheQueenStatusController _statusController;
        private TheQueenAnimationController _animationController;

        private IAttackBehavior _currentAttackBehavior;
        private int _currentAttackIndex;
        /// <summary>
        /// Starts false, so no pattern move runs until PrepareExecute or SetNextAttack sets it.
        /// </summary>
        private bool _isExecutable;

        private int _cooldownAttackLeanTweenId;
        private bool _isAttackCooldown;

        [SerializeField]
        private float baseMoveMeleeRange;
        [SerializeField]
        private float meleeDamage;
        [SerializeField]
        private float meleeCooldown;
        [SerializeField]
        private GameObject centerPos;
        
        /// <summary>
        /// Set through SetNotAttack. It blocks only the melee hit in Attack, not the pattern moves.
        /// </summary>
        private bool _isNotAttack;

        public void Setup(
            TheQueenStateController stateController,
            TheQueenStatusController statusController,
            TheQueenMoveController moveController,
            TheQueenAnimationController animationController
        )
        {
            _stateController = stateController;
            _statusController = statusController;
            _animationController = animationController;

            _acidSplashAttack = GetComponent<TheQueenAcidSplashAttack>();
            _bombSpawnAttack = GetComponent<TheQueenBombSpawnAttack>();
            _acidEruptAttack = GetComponent<TheQueenAcidEruptAttack>();
            _shockWaveAttack = GetComponent<TheQueenShockWaveAttack>();
            
            _attackBehaviorList.Add(_acidSplashAttack);
            _attackBehaviorList.Add(_bombSpawnAttack);
            _attackBehaviorList.Add(_acidEruptAttack);
            _attackBehaviorList.Add(_shockWaveAttack);
            
            _currentAttackIndex = 0;
            _isExecutable = false;
            
            _acidSplashAttack.Setup(this, _animationController);
            _bombSpawnAttack.Setup(this, _animationController);
            _acidEruptAttack.Setup(this, _animationController);
            _shockWaveAttack.Setup(this, _animationController);
        }

        private void Update()
        {
            if (_stateController.GetCurrentState() != BossState.Alert)
            {
                return;
            }

            // The melee check runs every Alert frame, also while a pattern move is in progress.
            if (!_isAttackCooldown)
            {
                Attack();
            }

            if (!_isExecutable)
            {
                return;
            }

            ExecuteAttack();
        }

        public void Attack()
        {
            if(_isNotAttack) return;
            if (IsInMeleeAttackRange() && !_isAttackCooldown)
            {
                _isAttackCooldown = true;
                
                var player = ConstantData.player;
                
                // Receive Damage
                var actor = player.GetComponent<IActor>();
                // Damage grows with the boss-damage corruption value as a percentage: 20 melee
                // damage at a value of 50 deals 20 * 1.5 = 30.
                actor?.ReceiveDamage(meleeDamage * (1 + (DataManagerSystem.ItemDataManager.Instance.GetCorruptionDetail(
                                                            ItemSystem.CorruptionSystem.CorruptionTypeEnum.BossDamage
                                                        ).GetCurrentCorruptionValue()/100f)));
                
                // Bounce
                var playerMoveBehavior = player.GetComponent<PlayerMoveBehavior>();
                if (playerMoveBehavior != null)
                {
                    playerMoveBehavior.HandleBounce(centerPos.transform.position, 1, default);
                }
                
                // The tween id is kept so OnDisable can cancel the pending reset of the cooldown.
                _cooldownAttackLeanTweenId = LeanTween.delayedCall(meleeCooldown, () =>
                {
                    _isAttackCooldown = false;
                }).id;
            }
        }

        public void SetNotAttack(bool isNotAttack)
        {
            _isNotAttack = isNotAttack;
        }

        private bool IsInMeleeAttackRange()
        {
            var distance = Vector2.Distance(centerPos.transform.position, CombatHelper.GetPlayerPositionVector2());
            return distance <= baseMoveMeleeRange;
        }

        public void PrepareExecute()
        {
            _isExecutable = true;
        }

        private void ExecuteAttack()
        {
            // Cleared before Execute so Update starts the move only once. The move sets it again
            // through SetNextAttack when it ends.
            _isExecutable = false;
            _currentAttackBehavior = _attackBehaviorList[(int)attackPattern[_currentAttackIndex]];
            _currentAttackBehavior.Execute();
        }

        public void SetNextAttack()
        {
            _currentAttackIndex++;
            // Wraps to the start: with three entries, index 2 moves to 3 and becomes 0.
            if (_currentAttackIndex >= attackPattern.Length)
            {
                _currentAttackIndex = 0;
            }

            PrepareExecute();
        }

        public bool GetIsAttacking()
        {
            var isAttacking = false;

            // Asks all four behaviors rather than only the current one, and reports true if any of
            // them is attacking.
            foreach (var attackBehavior in _attackBehaviorList)
            {
                if (attackBehavior.GetIsAttacking())
                {
                    isAttacking = true;
                }
            }

            return isAttacking;
        }
        
        public void StopExecute()
        {
            // Stops only the behavior last started by ExecuteAttack. Before the first move, this
            // does nothing.
            _currentAttackBehavior?.StopExecute();
        }
        
        public Vector2 GetCenterPosition()
        {
            return centerPos.transform.position;
        }

        private void OnDisable()
        {
            // Resets the pattern to its first move and drops the cooldown. The behavior list from
            // Setup is kept.
            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownAttackLeanTweenId);
            _isAttackCooldown = false;
            _currentAttackIndex = 0;
            _isExecutable = false;
        }
    }
}
