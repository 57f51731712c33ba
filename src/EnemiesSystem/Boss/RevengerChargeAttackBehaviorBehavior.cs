/*
 * Runs a boss charge along a straight line through the player's position. The run is a timed
 * coroutine: it shows a ground indicator for chargeDelay, then tweens the body toward a point past
 * the player. It stops that tween early and spends the remaining fraction of the run time nudging
 * the body off any obstacle or border it touches. It then plays recovery, idles, and finally asks
 * the attack controller for the next attack. While the charge tween runs, the first trigger
 * contact with the player deals damage once and knocks the player sideways. Setup must run before
 * Execute, and StopExecute or OnDisable can interrupt the sequence at any point.
 */
using SkillSystem;
using AudioSystem;
using CombatSystem;
using System.Collections;
using CameraSystem;
using Utilities;
using EnemiesSystem.Boss.Revenger;
using DataManagerSystem;
using UnityEngine;
using UnityEngine.AI;
using ItemSystem.CorruptionSystem;

namespace EnemiesSystem.Boss
{
    public class RevengerChargeAttackBehaviorBehavior : MonoBehaviour, IAttackBehavior
    {
        [Header("Charge Attack")]
        [SerializeField] private float damage;
        [SerializeField] private float chargeDelay;
        [SerializeField] private float recoveryDuration;
        [SerializeField] private float delayAfterMoveSetComplete;
        [SerializeField] private float playerBounceDistance;
        [SerializeField] private float playerBounceAngle = 90f;

        /// <summary>
        /// Distance, in world units, that each obstacle or border contact callback pushes the body
        /// back toward the charge start during the fix-position phase.
        /// </summary>
        private float _moveDistance = 0.025f;
        /// <summary>
        /// Percentage of the run time cut from the end of the tween and given to the fix-position
        /// phase. With a 2 s run and 20, the tween moves for 1.6 s and obstacle push-off runs for
        /// the last 0.4 s.
        /// </summary>
        private float _percentDurationFixPosition = 20f;


        [Space, Header("Indicator")]
        [SerializeField] GameObject footCollider;
        [SerializeField] GameObject indicator;
        [SerializeField] float indicatorSize;

        private RevengerStatusController _statusController;
        private IAttackController _attackController;
        private RevengerAnimationController _animationController;
        private int _attackingLeanTweenId;
        private Coroutine _attackingSequence;

        private bool _isAttacking;
        private bool _isCharging;
        private CombatIndicatorController _currentIndicator;

        NavMeshAgent _navMeshAgent;

        private bool _isEnableFixPosition = false;
        private Vector3 _startRunningPosition;

        private void Awake()
        {
            // The agent is switched off for the dash so it does not fight the LeanTween move, and
            // it is switched back on in HandleAfterDash and StopExecute.
            _navMeshAgent = GetComponent<NavMeshAgent>();
        }

        /// <summary>
        /// Must be called before Execute, because the sequence reads move speed and drives
        /// animation through these references.
        /// </summary>
        public void Setup(RevengerStatusController statusController, IAttackController attackController, RevengerAnimationController animationController)
        {
            _statusController = statusController;
            _attackController = attackController;
            _animationController = animationController;
        }

        public void Execute()
        {
            _isAttacking = true;
            _animationController.SetEnableFlip(false);

            // The handle is kept so StopExecute can stop the sequence midway.
            _attackingSequence = StartCoroutine(StartAttackingSequence());
        }

        private IEnumerator StartAttackingSequence()
        {
            // Clears any tween left from an earlier charge before a new one is planned.
            LeanTweenHelper.CheckAndCancelLeanTween(_attackingLeanTweenId);

            _animationController.SetFlip();

            // Measured from the foot collider, not the root transform. This point anchors the
            // indicator, the charge direction and the push-off direction.
            _startRunningPosition = footCollider.transform.position;

            // based on behavior design, the charge distance will be 5f
            var targetPosition = CombatHelper.GetPlayerPositionVector2();
            var direction = (targetPosition - (Vector2)_startRunningPosition).normalized;
            // The target overshoots the player by 5 units along the charge line. For example, with
            // the foot at (0,0) and the player at (3,4), direction is (0.6,0.8), the target is
            // (6,8), distance is 10, and at move speed 5 the run takes 2 s.
            var runningTargetPosition = targetPosition + (direction * 5);
            var distance = Vector2.Distance(_startRunningPosition, runningTargetPosition);
            // Move speed must be positive; a zero speed makes runningTime infinite.
            var runningTime = distance / _statusController.GetCurrentMoveSpeed();

            SpawnDashIndicator(runningTargetPosition, distance);

            yield return new WaitForSeconds(chargeDelay);

            ClearIndicator();

            HandleDash(runningTargetPosition, runningTime);

            // Waits only (100 - 20)% of the run time, so the ease-out tween is cancelled before it
            // reaches its end point.
            yield return new WaitForSeconds(runningTime * (100 - _percentDurationFixPosition)/100);

            LeanTweenHelper.CheckAndCancelLeanTween(_attackingLeanTweenId);
            // Clearing _isCharging here ends the window in which touching the player deals damage.
            // Setting _isEnableFixPosition opens the push-off window.
            _isCharging = false;
            _isEnableFixPosition = true;

            yield return new WaitForSeconds(runningTime * _percentDurationFixPosition / 100);

            _animationController.PlayAnimation(RevengerAnimationEnum.Recovery, recoveryDuration);

            yield return new WaitForSeconds(recoveryDuration);

            // Hands movement back to the NavMeshAgent and turns sprite flipping back on.
            HandleAfterDash();

            yield return new WaitForSeconds(delayAfterMoveSetComplete);

            OnFinishAttack();
        }

        private void SpawnDashIndicator(Vector2 runningTargetPosition, float distance)
        {
            var startRunningPosition = _startRunningPosition;

            var indicatorGhostSprite = MasterObjectPoolerHelper.GetNewObject(indicator.name, startRunningPosition);
            // The indicator is rotated to face the charge target and stretched to the full charge
            // distance.
            indicatorGhostSprite.transform.rotation = CombatHelper.GetRotationToTarget(_startRunningPosition, runningTargetPosition);
            _currentIndicator = indicatorGhostSprite.GetComponent<CombatIndicatorController>();
            indicatorGhostSprite.transform.localScale *= indicatorSize;
            _currentIndicator.SetupIndicatorSize(distance);
            // Shown for exactly chargeDelay, which matches the wait before the dash.
            _currentIndicator.SetupIndicator(chargeDelay, false);

            _animationController.PlayAnimation(RevengerAnimationEnum.PrepareCharge, chargeDelay);
        }

        private void ClearIndicator()
        {
            // Relies on SpawnDashIndicator having set _currentIndicator earlier in the same
            // sequence.
            _currentIndicator.Release();
            _currentIndicator = null;
        }

        /// <summary>
        /// dash to the running target position
        /// </summary>
        /// <param name="runningTargetPosition"></param>
        /// <param name="runningTime"></param>
        private void HandleDash(Vector2 runningTargetPosition, float runningTime)
        {
            // stop move with builtin move system
            _navMeshAgent.enabled = false;
            _isCharging = true;

            // The tween id is stored so the sequence, StopExecute and the next charge can cancel
            // it.
            _attackingLeanTweenId = LeanTween.move(gameObject, runningTargetPosition, runningTime).setEaseOutCubic().id;

            _animationController.PlayAnimation(RevengerAnimationEnum.Charge, runningTime);
            AudioController.Instance.PlayOneShotSfx(Globals.SfxAvengerBossChargeAttack, transform);
        }

        private void HandleAfterDash()
        {
            _isEnableFixPosition = false;
            _navMeshAgent.enabled = true;

            // change to idle
            _animationController.PlayAnimation(RevengerAnimationEnum.Idle);
            _animationController.SetEnableFlip(true);
            _animationController.SetFlip();
        }

        #region On Finish & Cancel Attacking

        private void OnFinishAttack()
        {
            StopExecute();
            _attackController.SetNextAttack();
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // Push-off is checked on every trigger entry, whether or not the boss is charging; the
            // early returns below only gate damage.
            HandleMoveOffObstacle(other.gameObject);

            if (!_isCharging) return;
            if (other.gameObject != ConstantData.player) return;

            // Corruption is a percentage bonus. For example, damage 10 with corruption 50 gives 10
            // * 1.5 = 15.
            var damageBeforeCalculateCorruption = damage;
            var corruption = ItemDataManager.Instance.GetCorruptionDetail(CorruptionTypeEnum.BossDamage).GetCurrentCorruptionValue();
            var damageAfterCalculateCorruption = damageBeforeCalculateCorruption * (1 + corruption / 100);

            ConstantData.player.GetComponent<IActor>().ReceiveDamage(damageAfterCalculateCorruption);

            // Cleared after the first hit, so one charge damages the player at most once.
            _isCharging = false;

            HandlePlayerBounce();
        }

        private void OnTriggerStay2D(Collider2D other)
        {
            HandleMoveOffObstacle(other.gameObject);
        }
        
        private void OnCollisionStay2D(Collision2D other)
        {
            HandleMoveOffObstacle(other.gameObject);
        }

        private void HandleMoveOffObstacle(GameObject otherGameObject)
        {
            // Runs only during the final fraction of the run, between the tween cancel and the
            // recovery animation.
            if (!_isEnableFixPosition) return;
            
            if(otherGameObject.tag != Globals.ObstacleTag && otherGameObject.tag != Globals.BorderTag) return;

            // Steps toward the charge start. Stay callbacks repeat this each physics step, so the
            // body backs off 0.025 units per contact until it no longer overlaps.
            var direction = ((Vector2)_startRunningPosition - (Vector2)transform.position).normalized;
            gameObject.transform.position = (Vector2)transform.position + direction * _moveDistance;
        }

        /// <summary>
        /// handle bounce to player
        /// </summary>
        private void HandlePlayerBounce()
        {
            // The bounce direction is the boss-to-player direction rotated by playerBounceAngle
            // degrees counterclockwise. For example, a player directly to the right (0°) with the
            // default 90 is pushed straight up by playerBounceDistance.
            Vector2 toPlayerDirection =
                (CombatHelper.GetPlayerPositionVector2() - (Vector2)transform.position).normalized;

            float angle = Mathf.Atan2(toPlayerDirection.y, toPlayerDirection.x) * Mathf.Rad2Deg;
            if (angle < 0)
                angle += 360f;

            Vector2 clockwiseDirection = new Vector2(Mathf.Cos((angle + playerBounceAngle) * Mathf.Deg2Rad),
                Mathf.Sin((angle + playerBounceAngle) * Mathf.Deg2Rad));

            var destination = (Vector2)ConstantData.player.transform.position + (clockwiseDirection * playerBounceDistance);

            // Clamped to the current map bounds so the knockback destination stays inside the map.
            destination.x = Mathf.Clamp(destination.x, BoundHelper.GetCurrentMapBound().min.x,
                BoundHelper.GetCurrentMapBound().max.x);
            destination.y = Mathf.Clamp(destination.y, BoundHelper.GetCurrentMapBound().min.y,
                BoundHelper.GetCurrentMapBound().max.y);

            // Globals.PlayerKnockBackDistance is passed as the tween's duration argument.
            LeanTween.move(ConstantData.player, destination, Globals.PlayerKnockBackDistance)
                .setEase(LeanTweenType.easeOutBack);
        }

        /// <summary>
        /// Can be called when no sequence is running. It does not release an indicator; OnDisable
        /// does that.
        /// </summary>
        public void StopExecute()
        {
            if (_attackingSequence != null)
            {
                StopCoroutine(_attackingSequence);
                _attackingSequence = null;
            }

            LeanTweenHelper.CheckAndCancelLeanTween(_attackingLeanTweenId);

            _isAttacking = false;
            _isCharging = false;
            _isEnableFixPosition = false;
            _navMeshAgent.enabled = true;
            _animationController.SetEnableFlip(true);
        }

        public bool GetIsAttacking()
        {
            return _isAttacking;
        }

        #endregion

        private void OnDisable()
        {
            // A null controller means Setup never ran, so the animation controller that
            // StopExecute uses is not set.
            if (_attackController != null)
            {
                StopExecute();
            }
            // Covers a disable during chargeDelay, when the pooled indicator is still out.
            if (_currentIndicator != null)
            {
                _currentIndicator.Release();
                _currentIndicator = null;
            }
        }

    }
}
