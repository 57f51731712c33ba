/*
 * Moves the boss with a NavMeshAgent through MoveTowardBehaviour, the only registered move
 * behaviour, and reports a timed-out move to the attack controller so the pattern advances.
 * StartMoveBehaviour either halts at once when the player is already in range or configures and
 * starts the matching behaviour. StopExecuteMove stops whichever type last started.
 */
using System.Collections.Generic;
using CombatSystem;
using UnityEngine;
using UnityEngine.AI;
using Utilities;

namespace EnemiesSystem.Boss.MassOfMadness {
    public class MassOfMadnessMoveController : MonoBehaviour, IMoveController {
        private List<IMoveBehavior> _moveBehaviorList = new List<IMoveBehavior>();
        private MassOfMadnessAttackController _attackController;
        private MassOfMadnessAnimationController _animationController;
        private MoveTowardBehaviour _moveTowardBehaviour;
        private MoveType _currentMoveType;
        
        private NavMeshAgent _navMeshAgent;
        
        private void Awake() {
            _navMeshAgent = GetComponent<NavMeshAgent>();
            _moveTowardBehaviour = GetComponent<MoveTowardBehaviour>();
            _moveTowardBehaviour.SetupClass(this, _navMeshAgent);
            _moveBehaviorList.Add(_moveTowardBehaviour);

            // Keeps the agent from rotating the transform or re-aligning it to the NavMesh up
            // axis, so it moves the sprite without changing its orientation.
            if (_navMeshAgent != null) {
                _navMeshAgent.updateRotation = false;
                _navMeshAgent.updateUpAxis = false;
            }
        }

        public void Setup(MassOfMadnessAttackController attackController, MassOfMadnessAnimationController animationController) {
            _attackController = attackController;
            _animationController = animationController;
        }

        public void StartMoveBehaviour(MoveAttribute approachMove) {
            // When the boss is already close enough, the agent is stopped and _currentMoveType
            // keeps its previous value.
            if (Vector2.Distance(transform.position, CombatHelper.GetPlayerPositionVector2()) <= approachMove.ExecuteDistant) {
                ApproachedTarget();
                return;
            }
            
            _currentMoveType = approachMove.MoveType;

            // Only Toward is handled; any other move type leaves the boss where it is.
            switch (_currentMoveType) {
                case MoveType.Toward:
                    _moveTowardBehaviour.SetupParameter(approachMove);
                    _moveTowardBehaviour.ExecuteMove();
                    break;
            }
        }
        
        public void UpdateCurrentMoveSpeed(float moveSpeed) {
            foreach (IMoveBehavior moveBehavior in _moveBehaviorList) {
                moveBehavior.UpdateCurrentMoveSpeed(moveSpeed);
            }
        }

        public void MoveTimeOut() {
            _attackController.SetNextAttack();
        }
        
        public void ApproachedTarget() {
            // Zeroing the velocity as well as stopping makes the agent halt at once instead of
            // gliding to a stop.
            _navMeshAgent.isStopped = true;
            _navMeshAgent.velocity = Vector3.zero;
        }
        
        public void StopExecuteMove() {
            switch (_currentMoveType) {
                case MoveType.Toward:
                    _moveTowardBehaviour.StopExecuteMove();
                    break;
            }
        }
        /// <summary>
        /// Pushes the boss straight away from the player. Example: with the boss at (3, 0), the
        /// player at (0, 0) and a bounceDistance of 2, the target is (5, 0).
        /// Globals.DefaultKnockBackDistance is used as the tween time, and easeOutBack overshoots
        /// slightly before settling.
        /// </summary>
        public void HandleBounce(float bounceDistance) {
            Vector2 playerPosition = CombatHelper.GetPlayerPositionVector2();
            Vector2 directionToEnemy = ((Vector2)transform.position - playerPosition).normalized;
            Vector2 knockBackPosition = (Vector2)transform.position + directionToEnemy * bounceDistance;
            
            LeanTween.move(gameObject, knockBackPosition, Globals.DefaultKnockBackDistance).setEase(LeanTweenType.easeOutBack);
        }
    }
}
