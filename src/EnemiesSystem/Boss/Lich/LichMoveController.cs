/*
 * Moves the boss toward the player before an attack and tells the attack controller when it is in
 * position. A move request finishes at once when the player is already within the request's
 * execute distance or the move type is Stand. Otherwise, for Toward, it starts the NavMesh-driven
 * toward behaviour. It also forwards speed changes to its move behaviours and can shove the boss
 * away from the player.
 */
using System.Collections.Generic;
using CombatSystem;
using PlayerSystem;
using UnityEngine;
using UnityEngine.AI;
using Utilities;

namespace EnemiesSystem.Boss.Lich
{
    public class LichMoveController: MonoBehaviour, IMoveController
    {
        private LichAttackController _attackController;
        private LichAnimationController _animationController;
        
        private MoveTowardBehaviour _moveTowardBehaviour;
        private LichTeleportBehavior _teleportBehavior;

        private List<IMoveBehavior> _moveBehaviorList = new List<IMoveBehavior>();
        private MoveType _currentMoveType;
        private NavMeshAgent _navMeshAgent;
        
        void Awake()
        {
            _navMeshAgent = GetComponent<NavMeshAgent>();
            
            _moveTowardBehaviour = GetComponent<MoveTowardBehaviour>();

            _moveBehaviorList.Add(_moveTowardBehaviour);
            foreach (var moveBehavior in _moveBehaviorList)
            {
                moveBehavior.SetupClass(this, _navMeshAgent);
            }
            
            if (_navMeshAgent != null)
            {
                // Turning off agent rotation and up-axis alignment keeps the NavMeshAgent from
                // rotating the boss's transform.
                _navMeshAgent.updateRotation = false;
                _navMeshAgent.updateUpAxis = false;
            }
        }

        public void Setup(LichAttackController attackController, LichAnimationController animationController)
        {
            _attackController = attackController;
            _animationController = animationController;
        }

        public void StartMoveBehaviour(MoveAttribute approachMove)
        {
            // Distance is measured from this object's position, not from the attack controller's
            // centre point.
            if (Vector2.Distance(transform.position, CombatHelper.GetPlayerPositionVector2()) <= approachMove.ExecuteDistant)
            {
                ApproachedTarget();
                return;
            }

            // Set only when no early return happened above.
            _currentMoveType = approachMove.MoveType;
            switch (_currentMoveType)
            {
                case MoveType.Stand:
                    ApproachedTarget();
                    break;
                case MoveType.Toward:
                    _animationController.PlayAnimation(LichAnimationEnum.Move, -1f);
                    _moveTowardBehaviour.SetupParameter(approachMove);
                    _moveTowardBehaviour.ExecuteMove();
                    break;
                case MoveType.Teleport:
                    break;
            }
        }

        public void UpdateCurrentMoveSpeed(float moveSpeed)
        {
            foreach (var moveBehaviour in _moveBehaviorList)
            {
                moveBehaviour.UpdateCurrentMoveSpeed(moveSpeed);
            }
        }

        /// <summary>
        /// Skips straight to the next pattern entry instead of launching the current one.
        /// </summary>
        public void MoveTimeOut()
        {
            _attackController.SetNextAttack();
        }

        public void ApproachedTarget()
        {
            // Stopping the agent and zeroing its velocity halts the boss at once; PrepareExecute
            // then lets the attack controller launch on its next Update.
            _navMeshAgent.isStopped = true;
            _navMeshAgent.velocity = Vector3.zero;
            _animationController.PlayAnimation(LichAnimationEnum.Idle, -1f);
            _attackController.PrepareExecute();
        }

        public void StopExecuteMove()
        {
            // Uses the type from the last StartMoveBehaviour call that got past the range check,
            // so an in-range call leaves the previous type to be stopped here.
            switch (_currentMoveType)
            {
                case MoveType.Stand:
                    break;
                case MoveType.Toward:
                    _moveTowardBehaviour.StopExecuteMove();
                    break;
                case MoveType.Teleport:
                    break;
            }
        }

        public void HandleBounce(float bounceDistance)
        {
            var player = CombatHelper.GetPlayerPositionVector2();
            // Example: with the boss at (0, 0), the player at (3, 4) and bounceDistance 2, the
            // direction is (-0.6, -0.8) and the destination is (-1.2, -1.6).
            var direction = ((Vector2)transform.position - player).normalized;
            var dest = (Vector2)transform.position + direction * bounceDistance;
            // easeOutBack carries the boss slightly past the destination before it settles.
            LeanTween.move(gameObject, dest, Globals.DefaultKnockBackDistance).setEase(LeanTweenType.easeOutBack);
        }
    }
}
