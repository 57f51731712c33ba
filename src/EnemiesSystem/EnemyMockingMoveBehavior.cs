/*
 * Moves a pooled enemy toward the player on a NavMesh. Update acts only while the agent is
 * enabled, the state controller reports Move and a player exists. It then recomputes the path at
 * most every 0.1 s, pushes the enemy away from a too-close neighbour each frame, and once a second
 * checks whether the enemy is stuck or far from the camera. Melee enemies path straight to the
 * player, while ranged ones stop at baseMoveRangeRange from it. OnDisable cancels every tween and
 * resets the flags, so a reused object starts with no pending calls.
 */
using System.Collections.Generic;
using CameraSystem;
using CombatSystem;
using UnityEngine;
using UnityEngine.AI;
using Utilities;

namespace EnemiesSystem
{
    public class EnemyMockingMoveBehavior : MonoBehaviour
    {
        private bool _haveRangeAttack;
        private float _baseMoveRangeRange;
        
        private EnemyMockingStateController _stateController;

        private NavMeshAgent _navMeshAgent;

        private Vector2 _currentTargetPosition;
        private float _cooldownCheckTargetPosition = 0.1f;
        private int _checkTargetPositionCooldownLeanTweenId;
        private bool _isCheckTargetPositionCooldown;

        private Vector2 _lastPosition;
        private float _cooldownCheckPosition = 1f;
        private int _checkPositionCooldownLeanTweenId;
        private bool _isCheckPositionCooldown;

        private float _minDistance = 1f;

        private float _cooldownCheckDistance = 0.5f;
        private int _checkDistanceCooldownLeanTweenId;
        private bool _isCheckDistanceCooldown;
        private int _spreadEnemyLeanTweenId;

        private float _currentMoveSpeed;
        private int _bounceLeanTweenId;
        private int _delayBeforeTeleportLeanTweenId;
        private bool _teleportAble;
        /// <summary>
        /// Filled once in Awake with the non-trigger colliders of the object and its children, so
        /// SetActiveCollider can toggle them without touching triggers.
        /// </summary>
        private readonly List<Collider2D> _notTriggerColliderList = new();

        private void Awake()
        {
            _navMeshAgent = GetComponent<NavMeshAgent>();

            if (_navMeshAgent != null)
            {
                // Stops the agent from rotating the object or re-orienting it to the NavMesh up
                // axis, which leaves the 2D transform as set.
                _navMeshAgent.updateRotation = false;
                _navMeshAgent.updateUpAxis = false;
            }

            foreach (Collider2D col in GetComponentsInChildren<Collider2D>())
            {
                if (!col.isTrigger)
                {
                    _notTriggerColliderList.Add(col);
                }
            }
        }

        public void Setup(EnemyMockingStateController stateController)
        {
            _stateController = stateController;
        }

        public void SetupMoveAttackData(bool haveRangeAttack, float baseMoveRangeRange)
        {
            _haveRangeAttack = haveRangeAttack;
            _baseMoveRangeRange = baseMoveRangeRange;
        }

        private void OnEnable()
        {
            // Outside gameplay nothing is scheduled, so teleporting stays off.
            if (ConstantData.currentGameState != GameState.GameplayState)
            {
                return;
            }
            
            // Teleporting stays off for the first 1.5 s after the object is enabled.
            _delayBeforeTeleportLeanTweenId = LeanTween.delayedCall(1.5f, () => { _teleportAble = true; }).id;
            
            if(_navMeshAgent.isOnNavMesh)
            {
                _navMeshAgent.ResetPath();
            }
        }

        public void UpdateCurrentMoveSpeed(float moveSpeed)
        {
            if (_navMeshAgent != null)
            {
                _navMeshAgent.speed = moveSpeed;
            }
            
            _currentMoveSpeed = moveSpeed;
        }

        private void Update()
        {
            if (!_navMeshAgent.enabled)
            {
                return;
            }

            // Any state other than Move halts the agent; ForceMove clears isStopped when Move is
            // entered again.
            if (_stateController.GetCurrentState() != EnemyMockingState.Move)
            {
                _navMeshAgent.isStopped = true;
                return;
            }

            if (!gameObject.activeSelf)
            {
                return;
            }

            if (!CombatHelper.GetIsHavePlayer())
            {
                return;
            }
            
            HandleMove();
            HandleSpread();
            HandleStuck();
        }

        /// <summary>
        /// Called when Move is entered. Unlike HandleMove, it skips the throttle and the at-target
        /// check and sets a path at once.
        /// </summary>
        public void ForceMove()
        {
            if (!_navMeshAgent.isOnNavMesh)
            {
                return;
            }
            
            _navMeshAgent.isStopped = false;
            _currentTargetPosition = GetFollowTargetPosition();
            SetDestination(_currentTargetPosition);
        }

        private void HandleMove()
        {
            if (_isCheckTargetPositionCooldown)
            {
                return;
            }

            // The flag is set before any work, so the path is recomputed at most once per
            // _cooldownCheckTargetPosition (0.1 s).
            _isCheckTargetPositionCooldown = true;

            _checkTargetPositionCooldownLeanTweenId =
                LeanTween.delayedCall(_cooldownCheckTargetPosition, () => { _isCheckTargetPositionCooldown = false; }).id;

            _currentTargetPosition = GetFollowTargetPosition();

            // Within 0.2 units of the target no new destination is set, which also covers a ranged
            // enemy that was handed its own position.
            if (IsAtTargetPosition())
            {
                return;
            }

            SetDestination(_currentTargetPosition);
        }

        private bool IsAtTargetPosition()
        {
            return Vector2.Distance(transform.position, _currentTargetPosition) < 0.2f;
        }

        /// <summary>
        /// Returns the point moveRange away from the player on the line toward the enemy. Example:
        /// with the player at (0,0), an enemy at (10,0) and a range of 4, the target is (4,0). A
        /// melee enemy (range 0) gets (0,0), and a ranged enemy at (3,0) is inside the range and
        /// stays where it is.
        /// </summary>
        private Vector2 GetFollowTargetPosition()
        {
            Vector2 playerPos = CombatHelper.GetPlayerPositionVector2();
            float moveRange = 0f;

            if (_haveRangeAttack)
            {
                if (Vector2.Distance(playerPos, transform.position) < _baseMoveRangeRange)
                {
                    return transform.position;
                }

                moveRange = _baseMoveRangeRange;
            }

            // If the enemy stands exactly on the player, the direction normalizes to zero and the
            // target is the player's position.
            Vector2 direction = ((Vector2) transform.position - playerPos).normalized;
            return playerPos + direction * moveRange;
        }

        private void SetDestination(Vector2 target)
        {

            if (_navMeshAgent != null)
            {
                if (!_navMeshAgent.isOnNavMesh)
                {
                    return;
                }
                
                _navMeshAgent.speed = _currentMoveSpeed;
                // This is a static NavMesh setting, so it applies to every agent, not just this
                // one.
                NavMesh.avoidancePredictionTime = 0.5f;
                _navMeshAgent.SetDestination(target);
                _ = _navMeshAgent.path;
            }
            else
            {
                // Without an agent, the enemy steps toward the current target by move speed times
                // the frame time.
                transform.position = Vector2.MoveTowards(transform.position, _currentTargetPosition,
                    _currentMoveSpeed * Time.deltaTime);
            }

            Debug.DrawLine(transform.position, _currentTargetPosition, Color.red, _cooldownCheckTargetPosition);
        }

        private void HandleSpread()
        {
            if (!CombatHelper.GetIsHaveEnemyInChainRange(gameObject))
            {
                return;
            }

            Vector2 target = CombatHelper.GetNearestEnemyInChainRangeVector2(gameObject);

            // A zero vector from the helper is treated as no neighbour found.
            if (target == Vector2.zero)
            {
                return;
            }

            if (Vector2.Distance(target, transform.position) < _minDistance)
            {
                // The push is the unnormalized offset scaled by _minDistance and frame time. A
                // neighbour at 0.5 units therefore pushes half as hard as one at 1 unit.
                Vector2 direction = target - (Vector2)transform.position;
                transform.Translate(-direction * (_minDistance * Time.deltaTime));
            }
        }

        private void HandleStuck()
        {
            if (_isCheckPositionCooldown)
            {
                return;
            }

            _isCheckPositionCooldown = true;

            _checkPositionCooldownLeanTweenId =
                LeanTween.delayedCall(_cooldownCheckPosition, () => { _isCheckPositionCooldown = false; }).id;

            HandleTeleport();

            // If the agent still has path left but moved less than 0.1 units since the last
            // one-second check, the path is dropped so the next HandleMove sets a fresh one.
            if (_navMeshAgent.remainingDistance > 0 &&
                Vector2.Distance(transform.position, _lastPosition) < 0.1f)
            {
                _navMeshAgent.ResetPath();
            }

            _lastPosition = transform.position;
        }

        private void HandleTeleport()
        {
            if (!gameObject.activeSelf)
            {
                return;
            }

            if (!_teleportAble)
            {
                return;
            }

            // When the enemy is farther than spawnRadius from the camera, any spread tween is
            // cancelled and the enemy is warped to a random point the camera picks around its
            // centre, using spawnRadius for both bounds.
            if (Vector2.Distance(CameraController.Instance.transform.position, transform.position) >
                ConstantData.spawnRadius)
            {
                LeanTweenHelper.CheckAndCancelLeanTween(_spreadEnemyLeanTweenId);

                Vector2 randomEnemyPosition = CameraController.Instance.GetRandomPositionAroundCameraCenter(
                    ConstantData.spawnRadius,
                    ConstantData.spawnRadius);

                _navMeshAgent.Warp(randomEnemyPosition);
            }
        }

        public void HandleBounce(float bounceDistance, float duration = 0f)
        {
            if (!gameObject.activeSelf)
            {
                return;
            }

            Vector2 playerPosition = CombatHelper.GetPlayerPositionVector2();
            Vector2 direction = ((Vector2) transform.position - playerPosition).normalized;
            // The end point lies bounceDistance further along the player-to-enemy line, so the
            // enemy is pushed straight away from the player.
            Vector2 endPosition = (Vector2) transform.position + direction * bounceDistance;
            
            // A zero duration means the default, taken from Globals.DefaultKnockBackDistance.
            if (duration == 0)
            {
                duration = Globals.DefaultKnockBackDistance;
            }

            // Cancelling first keeps a single bounce tween running; a new hit restarts the bounce
            // from the current position.
            LeanTweenHelper.CheckAndCancelLeanTween(_bounceLeanTweenId);
            _bounceLeanTweenId = LeanTween.move(gameObject, endPosition, duration).setEase(LeanTweenType.easeOutBack).id;
        }

        public void SetActiveCollider(bool isActive)
        {
            foreach (Collider2D col in _notTriggerColliderList)
            {
                col.enabled = isActive;
            }

            // The agent is toggled together with the solid colliders, so a disabled enemy neither
            // paths nor blocks, and Update skips all movement.
            _navMeshAgent.enabled = isActive;
        }

        private void OnDisable()
        {
            LeanTweenHelper.CheckAndCancelLeanTween(_bounceLeanTweenId);
            LeanTweenHelper.CheckAndCancelLeanTween(_delayBeforeTeleportLeanTweenId);
            LeanTweenHelper.CheckAndCancelLeanTween(_checkPositionCooldownLeanTweenId);
            LeanTweenHelper.CheckAndCancelLeanTween(_checkTargetPositionCooldownLeanTweenId);
            LeanTweenHelper.CheckAndCancelLeanTween(_checkDistanceCooldownLeanTweenId);
            LeanTweenHelper.CheckAndCancelLeanTween(_spreadEnemyLeanTweenId);

            _isCheckPositionCooldown = false;
            _isCheckTargetPositionCooldown = false;
            _isCheckDistanceCooldown = false;
            _teleportAble = false;
            // Colliders and agent are re-enabled, so a pooled enemy that was disabled while its
            // colliders were off comes back solid.
            SetActiveCollider(true);

            _lastPosition = Vector2.zero;
        }
    }
}
