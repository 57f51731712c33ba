/*
 * Movement side of the vampire boss. Awake caches the NavMeshAgent and the MoveTowardBehaviour and
 * keeps the agent from rotating the sprite. StartMoveBehaviour halts at once when the player is
 * already within the move's ExecuteDistant; otherwise it dispatches on MoveType, where only Toward
 * is handled. MoveTimeOut advances the attack pattern through the attack controller, and
 * HandleBounce tweens the boss away from the player.
 */
using System.Collections.Generic;
using CombatSystem;
using UnityEngine;
using UnityEngine.AI;
using Utilities;

namespace EnemiesSystem.Boss.Vampire
{
    public class VampireMoveController : MonoBehaviour, IMoveController
    {
        private VampireAttackController _attackController;
        private VampireAnimationController _animationController;

        private MoveTowardBehaviour _moveTowardBehaviour;

        private MoveType _currentMoveType;
        private List<IMoveBehavior> _moveBehaviorList = new List<IMoveBehavior>();
        
        private NavMeshAgent _navMeshAgent;

        private void Awake()
        {
            _navMeshAgent = GetComponent<NavMeshAgent>();
            
            _moveTowardBehaviour = GetComponent<MoveTowardBehaviour>();
            _moveTowardBehaviour.SetupClass(this, _navMeshAgent);
            // The list holds every move behaviour so UpdateCurrentMoveSpeed can forward speed
            // changes to each of them.
            _moveBehaviorList.Add(_moveTowardBehaviour);

            if (_navMeshAgent != null)
            {
                // Stops the agent from rotating the transform or aligning it to its up axis,
                // matching the 2D setup used here: Vector2 distances and z-only rotations.
                _navMeshAgent.updateRotation = false;
                _navMeshAgent.updateUpAxis = false;
            }
        }

        /// <summary>
        /// Must run before ApproachedTarget or MoveTimeOut, which use these references.
        /// </summary>
        public void Setup(VampireAttackController attackController, VampireAnimationController animationController)
        {
            _attackController = attackController;
            _animationController = animationController;
        }

        public void StartMoveBehaviour(MoveAttribute approachMove)
        {
            // Already close enough: the boss stops and idles instead of starting a move.
            if (Vector2.Distance(transform.position, CombatHelper.GetPlayerPositionVector2()) <= approachMove.ExecuteDistant)
            {
                ApproachedTarget();
                return;
            }

            _currentMoveType = approachMove.MoveType;
            
            // Only MoveType.Toward starts a move. Any other type is recorded but does nothing.
            switch (_currentMoveType)
            {
                case MoveType.Toward:
                    _moveTowardBehaviour.SetupParameter(approachMove); 
                    _moveTowardBehaviour.ExecuteMove();
                    break;
            }
        }

        public float GetRemainingDistance()
        {
            return _navMeshAgent.remainingDistance;
        }

        public void UpdateCurrentMoveSpeed(float moveSpeed)
        {
            foreach (IMoveBehavior moveBehavior in _moveBehaviorList)
            {
                moveBehavior.UpdateCurrentMoveSpeed(moveSpeed);
            }
        }

        /// <summary>
        /// A move that took too long skips straight to the next pattern entry.
        /// </summary>
        public void MoveTimeOut()
        {
            _attackController.SetNextAttack();
        }

        public void ApproachedTarget()
        {
            // Zeroing the velocity as well as setting isStopped halts the agent immediately.
            _navMeshAgent.isStopped = true;
            _navMeshAgent.velocity = Vector3.zero;
            _animationController.PlayAnimation(VampireAnimationEnum.Idle);
        }

        public void StopExecuteMove()
        {
            // Stops whichever behaviour the last StartMoveBehaviour selected.
            switch (_currentMoveType)
            {
                case MoveType.Toward:
                    _moveTowardBehaviour.StopExecuteMove();
                    break;
            }
        }

        /// <summary>
        /// Pushes the boss bounceDistance away from the player. With the boss at (3, 0), the player
        /// at (0, 0) and bounceDistance 2, the target is (5, 0).
        /// </summary>
        public void HandleBounce(float bounceDistance)
        {
            Vector2 playerPosition = CombatHelper.GetPlayerPositionVector2();
            
            // If the boss and player share a position, normalizing yields a zero vector and the
            // boss stays put.
            Vector2 direction = ((Vector2)transform.position - playerPosition).normalized;
            
            Vector2 moveTarget = (Vector2)transform.position + direction * bounceDistance;

            // Globals.DefaultKnockBackDistance is passed as the tween's duration argument, and
            // easeOutBack slightly overshoots the target before settling.
            LeanTween.move(gameObject, moveTarget, Globals.DefaultKnockBackDistance).setEase(LeanTweenType.easeOutBack);
        }
    }
}
