/*
 * Moves the Revenger boss toward the player with a NavMesh agent. Awake wires the
 * MoveTowardBehaviour to the agent and keeps it in a list that receives speed updates. Setup must
 * then supply the attack and animation controllers that the move methods call. StartMoveBehaviour
 * either stops at once when the player is already in range or starts the chosen move type.
 * StopExecuteMove stops whichever type was started last.
 */
using CombatSystem;
using FactorySystem;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;

namespace EnemiesSystem.Boss.Revenger
{
    public class RevengerMoveController : MonoBehaviour, IMoveController
    {
        private RevengerAttackController _attackController;
        private RevengerAnimationController _animationController;
        private MoveTowardBehaviour _moveTowardBehaviour;
        
        private MoveType _currentMoveType;
        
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
                // The agent only moves the position and leaves the transform's rotation and up
                // axis unchanged.
                _navMeshAgent.updateRotation = false;
                _navMeshAgent.updateUpAxis = false;
            }
        }

        public void Setup(
            RevengerAttackController attackController,
            RevengerAnimationController animationController
        )
        {
            _attackController = attackController;
            _animationController = animationController;
        }
        
        #region STATE_MACHINE
        
        public void StartMoveBehaviour(MoveAttribute approachMove)
        {
            // If already on trigger position
            if (Vector2.Distance(transform.position, CombatHelper.GetPlayerPositionVector2()) <= approachMove.ExecuteDistant)
            {
                ApproachedTarget();
                return;
            }
            
            // Only Toward starts a movement. Any other type is recorded, but nothing moves.
            _currentMoveType = approachMove.MoveType;
            switch (_currentMoveType)
            {
                case MoveType.Toward:
                    _animationController.PlayAnimation(RevengerAnimationEnum.Move);
                    _moveTowardBehaviour.SetupParameter(approachMove);
                    _moveTowardBehaviour.ExecuteMove();
                    break;
                
                default:
                    break;
            }
        }

        public void UpdateCurrentMoveSpeed(float moveSpeed)
        {
            // Each registered behaviour gets the same speed.
            foreach (var moveBehavior in _moveBehaviorList)
            {
                moveBehavior.UpdateCurrentMoveSpeed(moveSpeed);
            }
        }
        
        public void MoveTimeOut()
        {
            // When a move times out, the attack cycle moves on to the next attack.
            _attackController.SetNextAttack();
        }
        #endregion
        
        public void ApproachedTarget()
        {
            // Stopping the agent and zeroing its velocity halts it at once instead of letting it
            // coast.
            _navMeshAgent.isStopped = true;
            _navMeshAgent.velocity = Vector3.zero;
            
            _animationController.PlayAnimation(RevengerAnimationEnum.Idle);
        }
        
        public void StopExecuteMove()
        {
            switch (_currentMoveType)
            {
                case MoveType.Toward:
                    _moveTowardBehaviour.StopExecuteMove();
                    break;
                
                default:
                    break;
            }
        }
        
        public void HandleBounce(float bounceDistance)
        {
            var playerPos = CombatHelper.GetPlayerPositionVector2();
            // The direction points from the player to the boss, so the boss is pushed away. Boss
            // at (2,0), player at (0,0) and distance 1.5 give a target of (3.5,0). If the two
            // positions coincide, the direction is zero and the target is the current position.
            var direction = ((Vector2)transform.position - playerPos).normalized;
            var targetPosition = (Vector2)transform.position + (direction * bounceDistance);

            // The third argument of LeanTween.move is the tween time, so
            // Globals.DefaultKnockBackDistance sets how long the push lasts. easeOutBack
            // overshoots slightly before settling.
            LeanTween.move(gameObject, targetPosition, Utilities.Globals.DefaultKnockBackDistance).setEase(LeanTweenType.easeOutBack);
        }
    }
}
