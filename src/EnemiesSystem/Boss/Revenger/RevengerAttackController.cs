/*
 * Runs the Revenger boss's combat: a contact melee hit checked every frame, plus a repeating
 * pattern of special attacks. Setup must run first; it collects the charge, axe throw and ground
 * slam behaviors into a list indexed by RevengerAttackEnum and wires each of them to this
 * controller. PrepareExecute arms a flag, the next Update starts the current pattern entry, and
 * each behavior calls SetNextAttack when it finishes, which advances the pattern and arms the flag
 * again. The melee hit uses its own cooldown through a LeanTween delayed call.
 */
using System.Collections.Generic;
using CameraSystem;
using CombatSystem;
using JetBrains.Annotations;
using PlayerSystem;
using UnityEngine;
using Utilities;

namespace EnemiesSystem.Boss.Revenger
{
    public class RevengerAttackController : MonoBehaviour, IAttackController
    {
        /// <summary>
        /// Each entry is cast to an index into _attackBehaviorList, so the list order in Setup
        /// (charge, axe throw, ground slam) decides which behavior each enum value runs.
        /// </summary>
        [SerializeField] private RevengerAttackEnum[] attackPattern;

        /// <summary>
        /// Special attack behaviors in a fixed order: index 0 is charge, 1 is axe throw and 2 is
        /// ground slam. ExecuteAttack and GetIsAttacking read this list.
        /// </summary>
        private List<IAttackBehavior> _attackBehaviorList = new List<IAttackBehavior>();
        
        private RevengerChargeAttackBehaviorBehavior _chargeAttack;
        private RevengerGroundSlamBehavior _groundSlamAttack;
        private RevengerAxeThrowBehavior _axeThrowAttack;

        private RevengerStatusController _statusController;
        private RevengerAnimationController _animationController;
        
        private IAttackBehavior _currentAttackBehavior;
        private int _currentAttackIndex;
        /// <summary>
        /// Set by PrepareExecute and cleared by ExecuteAttack, so each arming starts exactly one
        /// attack.
        /// </summary>
        private bool _isExecutable;
        private int _cooldownAttackLeanTweenId;
        /// <summary>
        /// Blocks the melee hit until the meleeCooldown delayed call clears it.
        /// </summary>
        private bool _isAttackCooldown;

        #region Melee

        [SerializeField] private float baseMoveMeleeRange;
        [SerializeField] private float meleeDamage;
        [SerializeField] private float meleeCooldown;
        [SerializeField] private GameObject centerPos;

        #endregion

        public void Setup(RevengerStatusController statusController, RevengerMoveController moveController, RevengerAnimationController animationController)
        {
            _statusController = statusController;
            _animationController = animationController;
            
            _chargeAttack = GetComponent<RevengerChargeAttackBehaviorBehavior>();
            _axeThrowAttack = GetComponent<RevengerAxeThrowBehavior>();
            _groundSlamAttack = GetComponent<RevengerGroundSlamBehavior>();

            _attackBehaviorList.Add(_chargeAttack);
            _attackBehaviorList.Add(_axeThrowAttack);
            _attackBehaviorList.Add(_groundSlamAttack);

            _currentAttackIndex = 0;
            _isExecutable = false;

            _chargeAttack.Setup(_statusController, this, _animationController);
            _axeThrowAttack.Setup(this, _animationController);
            _groundSlamAttack.Setup(this, _animationController);
        }

        #region Attack

        private void Update()
        {
            // The melee check runs every frame, independent of the special attack pattern, so
            // contact damage can land while a special attack is playing.
            if (_isAttackCooldown == false)
            {
                //Attack if melee range attained
                Attack();
            }

            if (!_isExecutable) return;
            ExecuteAttack();
        }

        public void Attack()
        {
            if (IsInMeleeAttackRange() && !_isAttackCooldown)
            {
                _isAttackCooldown = true;
                var playerCombatController = ConstantData.player.GetComponent<IActor>();
                if (playerCombatController != null)
                {
                    // Damage is meleeDamage multiplied by one plus the boss damage corruption
                    // value divided by 100.
                    playerCombatController.ReceiveDamage(meleeDamage *(1 + DataManagerSystem.ItemDataManager.Instance
                        .GetCorruptionDetail(ItemSystem.CorruptionSystem.CorruptionTypeEnum.BossDamage)
                        .GetCurrentCorruptionValue() / 100));
                }
                var playerMoveController = ConstantData.player.GetComponent<PlayerMoveBehavior>();
                if (playerMoveController != null)
                {
                    // Pushes the player away from the boss's center point after the hit.
                    playerMoveController.HandleBounce(centerPos.transform.position, 1f);
                }

                // The tween id is kept so OnDisable can cancel a pending cooldown reset.
                _cooldownAttackLeanTweenId = LeanTween.delayedCall(meleeCooldown, () =>
                {
                    _isAttackCooldown = false;
                }).id;
            }
        }

        private bool IsInMeleeAttackRange()
        {
            // Distance is measured from centerPos, not from the root transform.
            return Vector2.Distance(centerPos.transform.position, CombatHelper.GetPlayerPositionVector2()) <=
                   baseMoveMeleeRange;
        }

        public void PrepareExecute()
        {
            _isExecutable = true;
        }

        private void ExecuteAttack()
        {
            _isExecutable = false;
            // Clears the flag first, so a behavior that finishes at once and calls SetNextAttack
            // re-arms for the next frame instead of being overwritten.
            _currentAttackBehavior = _attackBehaviorList[(int)attackPattern[_currentAttackIndex]];
            _currentAttackBehavior.Execute();
        }

        public void SetNextAttack()
        {
            _currentAttackIndex++;
            // Wraps to the start of the pattern, for example with three entries index 2 becomes 3
            // and then resets to 0.
            if (_currentAttackIndex >= attackPattern.Length)
            {
                _currentAttackIndex = 0;
            }

            PrepareExecute();
        }

        public bool GetIsAttacking()
        {
            // Reports true if any behavior is mid-attack, not only the current one.
            var isAttacking = false;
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
            _currentAttackBehavior?.StopExecute();
        }
        #endregion

        public Vector2 GetCenterPosition()
        {
            return centerPos.transform.position;
        }
        
        private void OnDisable()
        {
            // Cancels a pending cooldown reset and rewinds the pattern, so a reused instance
            // starts fresh from the first entry.
            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownAttackLeanTweenId);
            _isAttackCooldown = false;
            _currentAttackIndex = 0;
            _isExecutable = false;
        }
    }
}
