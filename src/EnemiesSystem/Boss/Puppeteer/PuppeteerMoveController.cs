/*
 * Moves the puppeteer boss toward the player and hands control to the attack controller once it is
 * close enough. Awake links the MoveTowardBehaviour to this controller and the NavMeshAgent, and
 * keeps it in the list used for speed updates. Setup must supply the attack and animation
 * controllers before an approach starts. StartMoveBehaviour either reports arrival at once or
 * starts the movement for the requested MoveType. An approach ends through ApproachedTarget or
 * MoveTimeOut, and both give control back to the attack controller.
 */
using System.Collections.Generic;
using CombatSystem;
using UnityEngine.AI;
using UnityEngine;
using UnityEngine.Serialization;
using Utilities;

namespace EnemiesSystem.Boss.Puppeteer
{
    public class PuppeteerMoveController : MonoBehaviour, IMoveController {
        #region Component
        private PuppeteerAttackController _attackController;
        private PuppeteerAnimationController _animationController;
        #endregion

        #region Runtime
        private List<IMoveBehavior> _moveBehaviorList = new List<IMoveBehavior>();
        private MoveTowardBehaviour _moveTowardBehaviour;
        private MoveType _currentMoveType;
        #endregion
        private NavMeshAgent _navMeshAgent;
        #region  Unity
        private void Awake() {
            _navMeshAgent = GetComponent<NavMeshAgent>();
            _moveTowardBehaviour = GetComponent<MoveTowardBehaviour>();
            _moveTowardBehaviour.SetupClass(this, _navMeshAgent);
            _moveBehaviorList.Add(_moveTowardBehaviour);
            // Turning off rotation and up-axis updates lets the agent move the object without
            // rotating it, as a 2D scene needs.
            if (_navMeshAgent != null)
            {
                _navMeshAgent.updateRotation = false;
                _navMeshAgent.updateUpAxis = false;
            }
        }

        public void Setup(PuppeteerAttackController attackController, PuppeteerAnimationController animationController) {
            _attackController = attackController;
            _animationController = animationController;
        }
        #endregion
        public void StartMoveBehaviour(MoveAttribute approachMove) {
            // Example: with ExecuteDistant 3 and the player 2.5 units away, movement is skipped
            // and the attack is prepared at once.
            if(Vector2.Distance(transform.position, CombatHelper.GetPlayerPositionVector2()) <= approachMove.ExecuteDistant) {
                ApproachedTarget();
                return;
            }
            _currentMoveType = approachMove.MoveType;
            // Only Toward starts a movement; any other type leaves the boss where it is.
            switch(approachMove.MoveType) {
                case MoveType.Toward:
                    _moveTowardBehaviour.SetupParameter(approachMove);
                    _moveTowardBehaviour.ExecuteMove();
                    break;
            }
        }

        public void UpdateCurrentMoveSpeed(float moveSpeed) {
            // Forwards the new speed to every registered move behaviour.
            foreach(IMoveBehavior moveBehavior in _moveBehaviorList) {
                moveBehavior.UpdateCurrentMoveSpeed(moveSpeed);
            }
        }

        public void MoveTimeOut() {
            _attackController.SetNextAttack();
        }

        public void ApproachedTarget() {
            // Stops the agent and zeroes its velocity so the boss does not drift while the attack
            // is prepared.
            _navMeshAgent.isStopped = true;
            _navMeshAgent.velocity = Vector3.zero;
            _animationController.PlayAnimation(PuppeteerAnimationEnum.Idle);
            _attackController.PrepareExecute();
        }

        public void StopExecuteMove() {
            switch(_currentMoveType) {
                case MoveType.Toward:
                    _moveTowardBehaviour.StopExecuteMove();
                    break;
            }
        }

        public void HandleBounce(float bounceDistance) {
            Vector2 playerPosition = CombatHelper.GetPlayerPositionVector2();
            Vector2 direction = ((Vector2)transform.position - playerPosition).normalized;
            Vector2 newPosition = (Vector2)transform.position + direction * bounceDistance;

            // Example: the boss at (2,0) with the player at (0,0) and bounceDistance 1.5 is
            // tweened to (3.5,0). The tween runs for Globals.DefaultKnockBackDistance seconds with
            // an overshooting ease.
            LeanTween.move(gameObject, newPosition, Globals.DefaultKnockBackDistance)
                .setEase(LeanTweenType.easeOutBack);
        }
    }
}
