/*
 * Chases the player every frame while a move is active. It uses the NavMeshAgent when one is set
 * and otherwise steps the transform directly toward the player. The aim point is one unit from the
 * player, on the side the mover is on. A move ends in one of two ways: coming within
 * _executeDistant calls ApproachedTarget on the controller, and the optional _moveDuration timer
 * calls StopExecuteMove without telling the controller. SetupClass and SetupParameter supply the
 * collaborators and limits before ExecuteMove.
 */
using UnityEngine;
using UnityEngine.AI;
using Utilities;

namespace CombatSystem
{
    public class MoveTowardBehaviour : MonoBehaviour, IMoveBehavior
    {
        /// <summary>
        /// Distance to the player at or below which the approach counts as finished.
        /// </summary>
        private float _executeDistant;
        private float _moveSpeed;
        private float _moveDuration;
        
        private IMoveController _moveController;
        private NavMeshAgent _navMeshAgent;
        private bool _isMove;
        private float _moveTime;
        private int _countDownLeanTweenId;

        public void SetupClass(IMoveController moveController, NavMeshAgent navMeshAgent) {
            _moveController = moveController;
            _navMeshAgent = navMeshAgent;
        }

        public void SetupParameter(MoveAttribute approachMove) {
            _executeDistant = approachMove.ExecuteDistant;
            _moveDuration = approachMove.MoveDuration;
        }

        /// <summary>
        /// Writes to _navMeshAgent without a null check, so it requires a non-null agent from
        /// SetupClass.
        /// </summary>
        public void UpdateCurrentMoveSpeed(float moveSpeed) {
            _moveSpeed = moveSpeed;
            _navMeshAgent.speed = _moveSpeed;
        }

        public void ExecuteMove() {
            _isMove = true;
            // A duration of 0 means no time limit, so only reaching _executeDistant ends the move.
            if (_moveDuration == 0) {
                return;
            }
            
            // Id kept so that stopping or arriving can cancel the timer before it fires.
            _countDownLeanTweenId = LeanTween.delayedCall(_moveDuration, CancelMove).id;
        }

        public void StopExecuteMove() {
            _isMove = false;
            // ResetPath is only called while the agent is on a NavMesh.
            if (_navMeshAgent.isOnNavMesh) {
                _navMeshAgent.ResetPath();
            }

            LeanTweenHelper.CheckAndCancelLeanTween(_countDownLeanTweenId);
        }

        private void Update() {
            if (!_isMove) {
                return;
            }

            MoveToward();
            CheckTargetDistant();
        }

        private void MoveToward() {
            var playerPosition = CombatHelper.GetPlayerPositionVector2();
            // Unit vector from the player toward this object. Example: player at (0,0) and mover
            // at (3,4) give (0.6,0.8), which is also the target point.
            var chaseVector = ((Vector2)transform.position - playerPosition).normalized;
            var moveTargetVector = playerPosition + chaseVector;
            
            // Resumes an agent that was stopped, so SetDestination takes effect.
            if (_navMeshAgent != null && _navMeshAgent.isStopped) {
                _navMeshAgent.isStopped = false;
            }
            
            if (_navMeshAgent != null) {
                if (!_navMeshAgent.isOnNavMesh) {
                    return;
                }
                
                _navMeshAgent.SetDestination(moveTargetVector);
            } else {
                // Without an agent, the mover advances at most _moveSpeed units per second along a
                // straight line.
                transform.position = Vector2.MoveTowards(transform.position, moveTargetVector, _moveSpeed * Time.deltaTime);
            }
            
            Debug.DrawLine(transform.position, moveTargetVector, Color.red,0.01f);
        }

        private void CheckTargetDistant() {
            var distant = Vector2.Distance(transform.position, CombatHelper.GetPlayerPositionVector2());
            // Clears _isMove and cancels the timer before notifying the controller, so CancelMove
            // can no longer run for this approach.
            if (distant <= _executeDistant) {
                _isMove = false;
                LeanTweenHelper.CheckAndCancelLeanTween(_countDownLeanTweenId);
                _moveController.ApproachedTarget();
            }
        }

        /// <summary>
        /// Called when the duration timer expires. It stops the move without calling
        /// ApproachedTarget.
        /// </summary>
        private void CancelMove() {
            StopExecuteMove();
        }
    }
}
