/*
 * Controls the Queen's position through a NavMeshAgent and a move-toward behavior. Awake finds
 * both components, registers the behavior and sets the agent up for 2D, and the state controller
 * later calls Setup to pass in the attack and animation controllers. StartMoveBehaviour places the
 * Queen on the arena's nav position, and speed changes are passed on to every registered move
 * behavior. A move timeout hands control to the attack controller, and knockback is a LeanTween
 * move away from the player.
 */
using System.Collections.Generic;
using CombatSystem;
using UnityEngine;
using UnityEngine.AI;

namespace EnemiesSystem.Boss.TheQueen
{
    public class TheQueenMoveController : MonoBehaviour, IMoveController
    {
        private TheQueenAttackController _attackController;
        private TheQueenAnimationController _animationController;

        private MoveTowardBehaviour _moveTowardBehaviour;
        private MoveType _currentMoveType;
        /// <summary>
        /// Every registered behavior receives each speed update; only the move-toward behavior is
        /// added.
        /// </summary>
        private List<IMoveBehavior> _moveBehaviorList = new List<IMoveBehavior>();

        private NavMeshAgent _navMeshAgent;

        private void Awake()
        {
            _navMeshAgent = GetComponent<NavMeshAgent>();
            _moveTowardBehaviour = GetComponent<MoveTowardBehaviour>();
            _moveTowardBehaviour.SetupClass(this, _navMeshAgent);
            _moveBehaviorList.Add(_moveTowardBehaviour);

            if (_navMeshAgent != null)
            {
                // Stops the agent from rotating the transform or tilting its up axis, so the
                // sprite stays flat in the 2D plane.
                _navMeshAgent.updateRotation = false;
                _navMeshAgent.updateUpAxis = false;
            }
        }

        public void Setup(TheQueenAttackController attackController, TheQueenAnimationController animationController)
        {
            _attackController = attackController;
            _animationController = animationController;
        }

        public void StartMoveBehaviour()
        {
            // The agent has to be enabled for Warp to place it on the nav mesh, and it is turned
            // off again right away so it does not drive the Queen.
            _navMeshAgent.enabled = true;
            _navMeshAgent.Warp(CameraSystem.BoundHelper.GetArenaPosition());
            _navMeshAgent.enabled = false;
        }

        public void UpdateCurrentMoveSpeed(float moveSpeed)
        {
            foreach (var moveBehavior in _moveBehaviorList)
            {
                moveBehavior.UpdateCurrentMoveSpeed(moveSpeed);
            }
        }

        public void MoveTimeOut()
        {
            // When a move runs out of time, the next attack is started instead of waiting for the
            // target to be reached.
            _attackController.SetNextAttack();
        }

        public void ApproachedTarget()
        {
            _navMeshAgent.isStopped = true;
            // Zeroing velocity as well as stopping keeps the agent from sliding on leftover
            // momentum.
            _navMeshAgent.velocity = Vector3.zero;
        }

        #region Disable entity

        public void StopExecuteMove()
        {
            // Only the Toward move type has a stop routine; other types do nothing here.
            switch (_currentMoveType)
            {
                case MoveType.Toward:
                    _moveTowardBehaviour.StopExecuteMove();
                    break;
            }
        }

        #endregion

        #region Knockback handle

        public void HandleBounce(float bounceDistance)
        {
            var playerPos = CombatHelper.GetPlayerPositionVector2();
            // Direction points from the player to the Queen. For example, with the Queen at (5,0),
            // the player at (0,0) and a distance of 2, the target is (7,0).
            var direction = ((Vector2)transform.position - playerPos).normalized;
            var bounceNewPosition = (Vector2)transform.position + direction * bounceDistance;
            // The third argument is the tween duration in seconds, so DefaultKnockBackDistance
            // sets how long the push lasts.
            LeanTween.move(gameObject, bounceNewPosition, Utilities.Globals.DefaultKnockBackDistance)
                .setEase(LeanTweenType.easeOutBack);
        }

        #endregion
    }
}
