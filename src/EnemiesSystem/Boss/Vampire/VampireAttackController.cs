/*
 * Runs the vampire boss's attacks: a contact hit checked every frame, and a fixed cycle of special
 * attacks read from a serialized pattern. Setup collects the four attack components from this
 * GameObject into a list whose order matches the pattern's enum values, then wires each component
 * back to this controller. Each attack calls SetNextAttack when it finishes, which advances the
 * pattern (wrapping to the start) and executes the next entry at once. So after one PrepareExecute
 * call the cycle keeps itself going. The contact hit uses a cooldown flag that a LeanTween delayed
 * call clears, and OnDisable cancels that call and rewinds the pattern.
 */
using System.Collections.Generic;
using CombatSystem;
using DataManagerSystem;
using ItemSystem.CorruptionSystem;
using Utilities;
using UnityEngine;

namespace EnemiesSystem.Boss.Vampire
{
    public class VampireAttackController : MonoBehaviour, IAttackController
    {
        /// <summary>
        /// Each entry is cast to int and used as an index into _attackBehaviorList, so every value
        /// must be 0 to 3. An empty array throws on the first ExecuteAttack.
        /// </summary>
        [SerializeField]
        private VampireAttackEnum[] attackPattern;

        private VampireSplashBloodBurstAttack _splashBloodBurstAttack;
        private VampireSwarmingBatAttack _swarmingBatAttack;
        private VampireBloodLanceAttack _bloodLanceAttack;
        private VampireBloodFrenzyAttack _bloodFrenzyAttack;
        
        private VampireMoveController _moveController;
        private VampireAnimationController _animationController;

        private IAttackBehavior _currentAttackBehavior;
        /// <summary>
        /// Setup fills this list in the order splash, bats, lance, frenzy, and attackPattern values
        /// are read as indexes into it, so changing the order changes which attack each pattern
        /// entry runs.
        /// </summary>
        private List<IAttackBehavior> _attackBehaviorList = new List<IAttackBehavior>();
        private int _currentAttackIndex;

        private int _cooldownAttackLeanTweenId;
        private bool _isAttackCooldown;

        [Header("Melee Attack")]
        [SerializeField]
        private float baseMoveMeleeRange;
        [SerializeField]
        private float meleeDamage;
        [SerializeField]
        private float meleeCooldown;
        [SerializeField]
        private GameObject centerPos;

        /// <summary>
        /// Must run before PrepareExecute or GetIsAttacking. GetComponent returns null for a
        /// missing attack component, and the Setup call on it below would then throw.
        /// </summary>
        public void Setup(
            VampireStatusController statusController, 
            VampireMoveController moveController, 
            VampireAnimationController animationController)
        {
            _moveController = moveController;
            _animationController = animationController;

            _splashBloodBurstAttack = GetComponent<VampireSplashBloodBurstAttack>();
            _swarmingBatAttack = GetComponent<VampireSwarmingBatAttack>();
            _bloodLanceAttack = GetComponent<VampireBloodLanceAttack>();
            _bloodFrenzyAttack = GetComponent<VampireBloodFrenzyAttack>();

            _attackBehaviorList.Add(_splashBloodBurstAttack);
            _attackBehaviorList.Add(_swarmingBatAttack);
            _attackBehaviorList.Add(_bloodLanceAttack);
            _attackBehaviorList.Add(_bloodFrenzyAttack);

            _currentAttackIndex = 0;

            _splashBloodBurstAttack.Setup(this, _animationController, _moveController);
            _swarmingBatAttack.Setup(this, _animationController);
            _bloodLanceAttack.Setup(this, _animationController);
            _bloodFrenzyAttack.Setup(statusController, this, _animationController, _moveController);
        }

        /// <summary>
        /// Polls the contact hit each frame while no cooldown is active. Attack does its own range
        /// check.
        /// </summary>
        private void Update()
        {
            if (_isAttackCooldown)
            {
                return;
            }

            Attack();
        }

        public void Attack()
        {
            if (!IsInMeleeAttackRange())
            {
                return;
            }

            // Attack is public, so this second check also covers callers other than Update.
            if (_isAttackCooldown)
            {
                return;
            }

            // Raised before damage is dealt, so the player takes at most one contact hit per
            // meleeCooldown.
            _isAttackCooldown = true;

            IActor iActor = ConstantData.player.GetComponent<IActor>();
            if (iActor != null)
            {
                // The BossDamage corruption value is applied as a percentage bonus on top of
                // meleeDamage, so a corruption value of 0 leaves the damage unchanged.
                iActor.ReceiveDamage(meleeDamage * 
                                     (1 + (ItemDataManager.Instance.GetCorruptionDetail(
                                         CorruptionTypeEnum.BossDamage).GetCurrentCorruptionValue() / 100)));
            }

            PlayerSystem.PlayerMoveBehavior playerMoveBehavior = ConstantData.player.GetComponent<PlayerSystem.PlayerMoveBehavior>();
            if (playerMoveBehavior != null)
            {
                // Knocks the player back relative to centerPos, the same point the range check
                // measures from.
                playerMoveBehavior.HandleBounce(centerPos.transform.position);
            }

            // The tween id is kept so OnDisable can cancel a pending cooldown reset.
            _cooldownAttackLeanTweenId = LeanTween.delayedCall(meleeCooldown, () =>
            {
                _isAttackCooldown = false;
            }).id;
        }

        /// <summary>
        /// Distance is measured from centerPos, not the root transform, in 2D. It is in range when
        /// the distance is at most baseMoveMeleeRange.
        /// </summary>
        private bool IsInMeleeAttackRange()
        {
            float distance = Vector2.Distance(centerPos.transform.position, CombatHelper.GetPlayerPositionVector2());
            return distance <= baseMoveMeleeRange;
        }

        /// <summary>
        /// Entry point of the attack cycle. It runs the pattern entry at the current index without
        /// advancing it.
        /// </summary>
        public void PrepareExecute()
        {
            ExecuteAttack();
        }

        private void ExecuteAttack()
        {
            _currentAttackBehavior = _attackBehaviorList[(int)attackPattern[_currentAttackIndex]];
            _currentAttackBehavior.Execute();
        }

        /// <summary>
        /// Called by an attack when it finishes. With a pattern of length 3 and index 2, the index
        /// becomes 3 and wraps to 0, then that entry executes right away.
        /// </summary>
        public void SetNextAttack()
        {
            _currentAttackIndex++;
            if (_currentAttackIndex >= attackPattern.Length)
            {
                _currentAttackIndex = 0;
            }
            PrepareExecute();
        }

        /// <summary>
        /// Asks every behaviour, not only the current one, so any attack still busy makes this
        /// true. The loop keeps scanning after a match, which does not change the result.
        /// </summary>
        public bool GetIsAttacking()
        {
            bool isAttacking = false;

            foreach (IAttackBehavior attackBehavior in _attackBehaviorList)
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
            // The null check covers a stop requested before any attack has been executed.
            _currentAttackBehavior?.StopExecute();
        }

        public Vector2 GetCenterPosition()
        {
            return centerPos.transform.position;
        }

        /// <summary>
        /// Clearing the flag and index means re-enabling restarts the pattern at its first entry
        /// with the contact hit available at once.
        /// </summary>
        private void OnDisable()
        {
            LeanTweenHelper.CheckAndCancelLeanTween(_cooldownAttackLeanTweenId);
            _isAttackCooldown = false;
            _currentAttackIndex = 0;
        }
    }
}
