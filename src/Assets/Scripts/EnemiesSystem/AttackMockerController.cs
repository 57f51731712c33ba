/*
 * Drives a test enemy that cycles through attack behaviours on its hierarchy and takes damage as
 * an actor. OnEnable collects every IAttackBehavior, hands each one this controller, and copies
 * the base stats. Each pattern entry names a behaviour by its index in that list. ExecuteAttack
 * runs the current entry; when the behaviour is done it calls SetNextAttack, which advances and
 * wraps the index and sets the flag Update checks before launching the next attack. Stun, bounce,
 * slow and speed requests are accepted and ignored.
 */
using System.Collections.Generic;
using System.Linq;
using CombatSystem;
using EntitySystem;
using UnityEngine;
using EnemiesSystem.Boss;
using EnemySystem.Default;

namespace Assets.Scripts.EnemiesSystem
{
    public class AttackMockerController : MonoBehaviour, IActor, IDebuffs, IAttackController
    {
        
        [SerializeField]
        private EnemyStatStruct baseStat;
        
        [SerializeField]
        private List<AttackMockerPatternDetail> attackPatternDetailList;

        
        private EnemyStatStruct _currentStat;
        private EnemySpriteController _spriteController;
        
        private IAttackBehavior _currentAttackBehavior;
        /// <summary>
        /// Filled in GetComponentsInChildren order, which is the order attackBehaviorIndex values
        /// refer to.
        /// </summary>
        private List<IAttackBehavior> _attackBehaviorList = new List<IAttackBehavior>();

        private int _currentAttackIndex = 0;
        
        private bool _isExecutable = false;
        
        private void OnEnable()
        {
            _spriteController = GetComponent<EnemySpriteController>();
            // Includes components on this GameObject as well as on its children.
            _attackBehaviorList = GetComponentsInChildren<IAttackBehavior>().ToList();
            foreach (var attackBehavior in _attackBehaviorList)
            {
                ((dynamic)attackBehavior).Setup(this);
            }
            // A working copy, so damage never changes the serialized base stats.
            _currentStat = new EnemyStatStruct(baseStat);
            _currentAttackIndex = 0;
        }
        
        
        
        public void ReceiveDamage(float damage)
        {
            CalculateDamageReceive(damage);
        }
        
        private void CalculateDamageReceive(float damage)
        {
            // Health is updated through the shared combat helper, and then the sprite flashes.
            _currentStat.health = CombatSystem.CombatHelper.CalculateHpAfterDamaged(damage, _currentStat.health, CombatSystem.EntityType.Enemy);

            _spriteController.PlayTakeDamageFlash();
        }

        public bool CanTakeDamage()
        {
            return true;
        }

        public void SetStun(float stunDuration)
        {
        }
        
        public void SetBounce(float setBounceDistance)
        {
        }

        public void SetSlow(float setSlowPower, float duration)
        {
        }

        public void SetSpeed(float speed)
        {
        }


        /// <summary>
        /// Launches at most one attack per arming: both the PrepareExecute flag and IsExecutable
        /// must pass.
        /// </summary>
        private void Update()
        {
            if (_isExecutable == false)
            {
                return;
            }

            if (IsExecutable() == false)
            {
                return;
            }
            
            ExecuteAttack();
        }
    
        public bool IsExecutable()
        {
            return false;
        }
        
        public void PrepareExecute()
        {
            _isExecutable = true;
        }

        private void ExecuteAttack()
        {
            // The flag is cleared before Execute, so a behaviour that finishes at once and calls
            // SetNextAttack can set it again.
            _isExecutable = false;
            
            // An entry or behaviour index outside its list throws ArgumentOutOfRangeException.
            // Example: attackBehaviorIndex 2 picks the third behaviour found in OnEnable.
            var attackBehaviorIndex = attackPatternDetailList[_currentAttackIndex].attackBehaviorIndex;
            _currentAttackBehavior = _attackBehaviorList[attackBehaviorIndex];
            _currentAttackBehavior.Execute();
        }

        /// <summary>
        /// Called by a behaviour when it finishes; it wraps to the first entry and arms the next
        /// attack for Update.
        /// </summary>
        public void SetNextAttack()
        {
            
            _currentAttackIndex++;
            // Example with three entries: index 2 advances to 3 and wraps to 0.
            if (_currentAttackIndex >= attackPatternDetailList.Count)
            {
                _currentAttackIndex = 0;
            }
            
            PrepareExecute();
        }
        
        public bool GetIsAttacking()
        {
            var isAttacking = false;
            // Scans every behaviour rather than only the current one, so any running sequence
            // counts.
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
            // Only the behaviour launched most recently is stopped; the field is null until the
            // first attack.
            _currentAttackBehavior?.StopExecute();
        }
        

        public bool IsBoss()
        {
            return false;
        }

        public Vector2 GetCenterPosition()
        {
            return Vector2.zero;
        }

        
        /// <summary>
        /// Resets the cycle, so re-enabling starts from the first pattern entry with nothing armed.
        /// </summary>
        private void OnDisable()
        {
            StopExecute();
            _currentAttackIndex = 0;
            _isExecutable = false;
        }
    }
}
