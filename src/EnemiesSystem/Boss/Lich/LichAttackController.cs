/*
 * Drives the boss's attacks by stepping through a serialized pattern of attack kinds in a loop,
 * where each entry selects one of five attack behaviour components on the same object.
 * PrepareExecute raises a flag, and the next Update launches the chosen behaviour. When that
 * behaviour finishes, it calls SetNextAttack, which advances the index and raises the flag again.
 * Separately, every frame the boss checks whether the player is within melee range of its centre.
 * If so, it damages and pushes the player, then locks that contact hit behind a cooldown timer.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EnemiesSystem.Boss.Lich
{
    public enum LichAttackEnum
    {
        CurveShot,
        DelayShot,
        ShotgunShot,
        SummonSkull,
        Teleport
    }
    
    public class LichAttackController : MonoBehaviour, IAttackController
    {
        /// <summary>
        /// Each value is cast to int and used as an index into _attackBehaviorList, so it must
        /// match the position its behaviour is added at in Setup; CurveShot is 0 and Teleport is 4.
        /// </summary>
        [SerializeField] private LichAttackEnum[] attackPattern;
        
        private LichMissileBehavior _curveShotBehavior;
        private LichDelayShotBehavior _delayShotBehavior;
        private LichShotgunShotBehavior _shotgunShotBehavior;
        private LichSummonSkullBehavior _summonSkullBehavior;
        private LichTeleportBehavior _teleportBehavior;

        private LichStatusController _statusController;
        private LichAnimationController _animationController;
        
        private IAttackBehavior _currentAttackBehavior;
        private int _currentAttackIndex;
        private bool _isExecutable;

        private List<IAttackBehavior> _attackBehaviorList = new List<IAttackBehavior>();
        private int _cooldownAttackLeanTweenId;
        private bool _isAttackCooldown;
        [SerializeField] private float baseMoveMeleeRange;
        [SerializeField] private float meleeCooldown;
        [SerializeField] private GameObject centerPos;

        /// <summary>
        /// Must run before the first ExecuteAttack: it takes every behaviour from this GameObject
        /// and orders them to match LichAttackEnum. It also hands each behaviour this controller,
        /// so it can call SetNextAttack when it is done.
        /// </summary>
        public void Setup(LichStatusController statusController, LichAnimationController animationController)
        {
            _statusController = statusController;
            _animationController = animationController;
            
            _curveShotBehavior = GetComponent<LichMissileBehavior>();
            _delayShotBehavior = GetComponent<LichDelayShotBehavior>();
            _shotgunShotBehavior = GetComponent<LichShotgunShotBehavior>();
            _summonSkullBehavior = GetComponent<LichSummonSkullBehavior>();
            _teleportBehavior = GetComponent<LichTeleportBehavior>();
            
            _attackBehaviorList.Add(_curveShotBehavior);
            _attackBehaviorList.Add(_delayShotBehavior);
            _attackBehaviorList.Add(_shotgunShotBehavior);
            _attackBehaviorList.Add(_summonSkullBehavior);
            _attackBehaviorList.Add(_teleportBehavior);
            
            _currentAttackIndex = 0;
            _isExecutable = false;
            
            _curveShotBehavior.Setup(this, _animationController);
            _delayShotBehavior.Setup(this, _animationController);
            _shotgunShotBehavior.Setup(this, _animationController);
            _summonSkullBehavior.Setup(this, _animationController);
            _teleportBehavior.Setup(this, _animationController);
        }

        /// <summary>
        /// Contact damage is checked every frame whatever the pattern is doing, while ExecuteAttack
        /// runs at most once per PrepareExecute because it clears the flag itself.
        /// </summary>
        void Update()
        {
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
            if (IsInMeleeAttackRange() && !_isAttackCooldown)
            {
                _isAttackCooldown = true;
                var player = Utilities.ConstantData.player.GetComponent<CombatSystem.IActor>();
                if (player != null)
                {
                    // Damage is raised by the BossDamage corruption percentage: a base of 20 at 50
                    // percent corruption gives 20 × 1.5 = 30.
                    player.ReceiveDamage(_statusController.GetCurrentDamage() * (1f + DataManagerSystem.ItemDataManager.Instance.GetCorruptionDetail(ItemSystem.CorruptionSystem.CorruptionTypeEnum.BossDamage).GetCurrentCorruptionValue() / 100f));
                }

                var player1 = Utilities.ConstantData.player.GetComponent<PlayerSystem.PlayerMoveBehavior>();
                if (player1 != null)
                {
                    // The push is away from centerPos, the same point the range check measures
                    // from.
                    player1.HandleBounce(centerPos.transform.position, 1, 0f);
                }
                // A timed callback clears the cooldown; its id is kept so OnDisable can cancel it.
                _cooldownAttackLeanTweenId = LeanTween.delayedCall(meleeCooldown, () =>
                {
                    _isAttackCooldown = false;
                }).id;
            }
        }
        
        private bool IsInMeleeAttackRange()
        {
            return Vector2.Distance(centerPos.transform.position, CombatSystem.CombatHelper.GetPlayerPositionVector2()) <= baseMoveMeleeRange;
        }
        
        public void PrepareExecute()
        {
            _isExecutable = true;
        }

        private void ExecuteAttack()
        {
            _isExecutable = false;
            // Example: with pattern [ShotgunShot, Teleport] at index 0, the enum value is 2, which
            // selects the shotgun behaviour.
            _currentAttackBehavior = _attackBehaviorList[(int)attackPattern[_currentAttackIndex]];
            _currentAttackBehavior.Execute();
        }

        public void SetNextAttack()
        {
            // Wraps to the start: with a 3-entry pattern, index 2 advances to 3 and resets to 0.
            _currentAttackIndex++;
            if (_currentAttackIndex >= attackPattern.Length)
            {
                _currentAttackIndex = 0;
            }
            PrepareExecute();
        }

        public bool GetIsAttacking()
        {
            // All behaviours are polled, not only the current one, so this is true while any of
            // them reports an attack in progress.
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
            // Null until the first attack has launched, in which case nothing is stopped.
            _currentAttackBehavior?.StopExecute();
        }

        public Vector2 GetCenterPosition()
        {
            return centerPos.transform.position;
        }

        /// <summary>
        /// Resets the cycle, so a re-enabled boss starts again at the first pattern entry with no
        /// melee cooldown pending.
        /// </summary>
        void OnDisable()
        {
            Utilities.LeanTweenHelper.CheckAndCancelLeanTween(_cooldownAttackLeanTweenId);
            _isAttackCooldown = false;
            _currentAttackIndex = 0;
            _isExecutable = false;
        }
    }
}
