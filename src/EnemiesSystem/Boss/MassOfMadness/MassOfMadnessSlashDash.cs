/*
 * Performs the boss's dash-and-bite attack as one coroutine started by Execute. After the start
 * clip, each of roundCount rounds aims from the foot collider toward the player and shows a dash
 * indicator. It then tweens the boss along that line, grabs and carries the player on contact, and
 * releases the player near the end of the dash. Finally the boss turns to the player and shows a
 * slash indicator before a pooled slash hitbox spawns. During the sequence the NavMeshAgent is
 * off, facing is locked and contact melee is paused for each dash. StopExecute undoes all of this,
 * both on a normal finish and on interruption or disable.
 */
using AudioSystem;
using CombatSystem;
using ItemSystem.CorruptionSystem;
using PlayerSystem;
using UnityEngine;
using UnityEngine.AI;
using Utilities;
using DataManagerSystem;
using SkillSystem;

namespace EnemiesSystem.Boss.MassOfMadness {
    public class MassOfMadnessSlashDash : MonoBehaviour, IAttackBehavior, IBulletOwner {
        [Header("Dash")]
        [SerializeField] private float delayBeforeDash;
        [SerializeField] private float dashDistance;
        [SerializeField] private float dashDamage;
        [SerializeField] private float bounceDistance;
        
        [Header("Slash")]
        [SerializeField] private GameObject slashPrefab;
        [SerializeField] private float delayBeforeSlash;
        [SerializeField] private float slashDamage;
        [SerializeField] private float delayAfterSlash;
        /// <summary>
        /// Compared with an int round index; the last round is the one whose index equals
        /// roundCount - 1.
        /// </summary>
        [SerializeField] private float roundCount;
        [SerializeField] private Vector2 slashScale;
        [SerializeField] private float slashDistance;

        [Space]
        [Header("Indicator")]
        [SerializeField] private GameObject footCollider;
        [SerializeField] private GameObject indicator;
        [SerializeField] private Vector2 indicatorScale;
        [SerializeField] private float indicatorSize;
        [SerializeField] private GameObject slashIndicator;
        [SerializeField] private Vector2 slashIndicatorScale;
        [SerializeField] private float slashIndicatorDistance;

        private MassOfMadnessStatusController _statusController;
        private MassOfMadnessAttackController _attackController;
        private MassOfMadnessAnimationController _animationController;
        
        private int _attackingLeanTweenId;
        private Coroutine _attackingSequence;
        
        private bool _isAttacking;
        private bool _isCharging;
        private CombatIndicatorController _currentIndicator;
        
        private NavMeshAgent _navMeshAgent;
        /// <summary>
        /// Distance the boss is nudged back toward the dash start on each obstacle contact
        /// callback.
        /// </summary>
        private float _moveDistance = 0.025f;
        private bool _isEnableFixPosition;
        /// <summary>
        /// Percentage of each dash spent after the tween is cut. With 30, the tween gets 70% of
        /// runningTime and the other 30% is waited out with push-out active.
        /// </summary>
        private float _percentDurationFixPosition = 30f;
        private Vector3 _startRunningPosition;
        /// <summary>
        /// Fraction of the bite clip spent showing the slash indicator before the hitbox spawns;
        /// the rest is waited after it.
        /// </summary>
        private float _scaleBiteDuration = 0.5f;
        /// <summary>
        /// Dash heading, used both to rotate the dash indicator and to place a grabbed player in
        /// front of the boss.
        /// </summary>
        private Quaternion _currentRotation;

        private void Awake() {
            _navMeshAgent = GetComponent<NavMeshAgent>();
        }

        public void Setup(MassOfMadnessStatusController statusController, MassOfMadnessAttackController attackController, MassOfMadnessAnimationController animationController) {
            _statusController = statusController;
            _attackController = attackController;
            _animationController = animationController;
        }
        
        /// <summary>
        /// Flipping is locked after one SetFlip call. Within this class, only HandleFlipBeforeSlash
        /// and StopExecute unlock it.
        /// </summary>
        public void Execute() {
            _isAttacking = true;
            _animationController.SetEnableFlip(false);
            _animationController.SetFlip();
            
            _attackingSequence = StartCoroutine(StartAttackingSequence());
        }
        private System.Collections.IEnumerator StartAttackingSequence() {
            // The agent is off for the whole sequence so navigation does not fight the LeanTween
            // moves of the transform. It is turned back on at the end or by StopExecute.
            _navMeshAgent.enabled = false;
            _animationController.PlayAnimation(MassOfMadnessAnimationEnum.SlashStart);
            yield return new WaitForSeconds(_animationController.GetAnimationLength(MassOfMadnessAnimationEnum.SlashStart));
            _animationController.PlayAnimation(MassOfMadnessAnimationEnum.SlashBiteRun);

            int roundIndex = 0;
            while (roundIndex < roundCount) {
                _startRunningPosition = footCollider.transform.position;
                
                // The aim starts at the foot collider, but the target is offset from the transform
                // position, so distance equals dashDistance only when the two points coincide.
                Vector2 runningDirection = (CombatHelper.GetPlayerPositionVector2() - (Vector2)_startRunningPosition).normalized;
                Vector2 distanceRunning = runningDirection * dashDistance;
                Vector2 runningTargetPosition = (Vector2)transform.position + distanceRunning;
                float distance = Vector2.Distance(_startRunningPosition, runningTargetPosition);
                // Example: a distance of 6 at a move speed of 3 gives a runningTime of 2 seconds.
                float runningTime = distance / _statusController.GetCurrentMoveSpeed();
                _currentRotation = CombatHelper.GetRotationToTarget(_startRunningPosition, runningTargetPosition);
                
                SpawnDashIndicator(_startRunningPosition, distance);
                
                yield return new WaitForSeconds(delayBeforeDash);
                
                ClearIndicator();
                _animationController.PlayAnimation(MassOfMadnessAnimationEnum.SlashRunStart);
                HandleDash(runningTargetPosition, runningTime);
                // Continuing the example, the tween runs for 1.4 seconds before it is cancelled.
                // With ease-out cubic it has covered 1 minus 0.3 cubed, about 97%, of the line by
                // then.
                yield return new WaitForSeconds(runningTime * (100 - _percentDurationFixPosition) / 100);
                LeanTweenHelper.CheckAndCancelLeanTween(_attackingLeanTweenId);
                _isCharging = false;
                _isEnableFixPosition = true;
                // A player carried by the dash is released here, before the remaining wait.
                HandleRemovePlayer();
                yield return new WaitForSeconds(runningTime * _percentDurationFixPosition / 100f);

                HandleFlipBeforeSlash();

                MassOfMadnessAnimationEnum currentAnimation = MassOfMadnessAnimationEnum.SlashBiteRun;
                
                // Example: with a roundCount of 3, rounds 0 and 1 play SlashBiteRun and round 2
                // plays SlashBiteIdle.
                if (roundIndex == roundCount - 1) {
                    currentAnimation = MassOfMadnessAnimationEnum.SlashBiteIdle;
                }
                
                _animationController.PlayAnimation(currentAnimation);

                Quaternion targetRotation = CombatHelper.GetRotationToTarget(transform.position, CombatHelper.GetPlayerPositionVector2());
                // Example: a 1.2 second bite clip shows the slash indicator for 0.6 seconds,
                // spawns the slash, then waits the other 0.6.
                float biteDuration = _animationController.GetAnimationLength(currentAnimation);
                SpawnSlashIndicator(targetRotation, biteDuration * _scaleBiteDuration);
                yield return new WaitForSeconds(biteDuration * _scaleBiteDuration);
                
                ClearIndicator();
                SpawnAttack(targetRotation);
                yield return new WaitForSeconds(biteDuration * (1 - _scaleBiteDuration));
                roundIndex++;
            }
            
            _animationController.PlayAnimation(MassOfMadnessAnimationEnum.Idle);
            yield return new WaitForSeconds(delayAfterSlash);
            // Obstacle push-out is turned on after each dash tween is cut; StopExecute turns it off
            // again.
            _isEnableFixPosition = true;
            _navMeshAgent.enabled = true;
            
            OnFinishAttack();
        }

        /// <summary>
        /// Takes a pooled indicator by prefab name at the dash start, rotated along the dash. Its
        /// duration is delayBeforeDash, the same wait that precedes the dash.
        /// </summary>
        private void SpawnDashIndicator(Vector2 indicatorPosition, float distance) {
            GameObject slash = MasterObjectPoolerHelper.GetNewObject(indicator.name, indicatorPosition);
            slash.transform.rotation = _currentRotation;
            _currentIndicator = slash.GetComponent<CombatIndicatorController>();
            slash.transform.localScale *= indicatorSize; 
            _currentIndicator.SetupIndicatorSize(distance);
            _currentIndicator.SetupIndicator(delayBeforeDash, false);
        }

        /// <summary>
        /// Expects an active indicator; StopExecute and OnDisable check for null before releasing
        /// it.
        /// </summary>
        private void ClearIndicator() {
            _currentIndicator.Release();
            _currentIndicator = null;
        }
        /// <summary>
        /// Pauses contact melee and marks the boss as charging so OnTriggerStay2D can grab the
        /// player. Charging is cleared when the tween is cut, and contact melee is restored by
        /// HandleFlipBeforeSlash.
        /// </summary>
        private void HandleDash(Vector2 runningTargetPosition, float runningTime) {
            _attackController.SetNotAttack(true);
            _isCharging = true;
            // The tween id is kept so the coroutine can cut the dash early and StopExecute can
            // cancel it.
            _attackingLeanTweenId = LeanTween.move(gameObject, runningTargetPosition, runningTime).setEaseOutCubic().id;
            SingletonMonoBehaviour<AudioController>.Instance.PlayOneShotSfx(Globals.SfxMassOfMadnessDash, transform);
        }

        /// <summary>
        /// Restores contact melee, then unlocks flipping just long enough for one SetFlip before
        /// the bite.
        /// </summary>
        private void HandleFlipBeforeSlash() {
            _attackController.SetNotAttack(false);
            _animationController.SetEnableFlip(true);
            _animationController.SetFlip();
            _animationController.SetEnableFlip(false);
        }

        /// <summary>
        /// Rotated toward the player, then pushed forward along its own up axis in world space by
        /// slashIndicatorDistance. Its x and y are scaled and z is kept.
        /// </summary>
        private void SpawnSlashIndicator(Quaternion targetRotation, float duration) {
            GameObject slash = MasterObjectPoolerHelper.GetNewObject(slashIndicator.name, transform.position);
            slash.transform.rotation = targetRotation;
            slash.transform.Translate(slash.transform.up * slashIndicatorDistance, Space.World);
            slash.transform.localScale = new Vector3(slash.transform.localScale.x * slashIndicatorScale.x, slash.transform.localScale.y * slashIndicatorScale.y, slash.transform.localScale.z);
            _currentIndicator = slash.GetComponent<CombatIndicatorController>();
            _currentIndicator.SetupIndicator(duration, false);
        }

        /// <summary>
        /// Placed the same way as the slash indicator, but using slashDistance and slashScale.
        /// </summary>
        private void SpawnAttack(Quaternion targetRotation) {
            GameObject slash = MasterObjectPoolerHelper.GetNewObject(slashPrefab.name, transform.position);
            slash.transform.rotation = targetRotation;
            slash.transform.Translate(slash.transform.up * slashDistance, Space.World);
            slash.transform.localScale = new Vector3(slash.transform.localScale.x * slashScale.x, slash.transform.localScale.y * slashScale.y, slash.transform.localScale.z);
            DamageEffectController damageEffectController = slash.GetComponent<DamageEffectController>();
            damageEffectController.Setup(this, 0);
            SingletonMonoBehaviour<AudioController>.Instance.PlayOneShotSfx(Globals.SfxMassOfMadnessFinishDashing, transform);
        }

        /// <summary>
        /// Cleanup runs first, then the pattern advances, so the attack controller starts the next
        /// attack on its next Update.
        /// </summary>
        private void OnFinishAttack() {
            StopExecute();
            _attackController.SetNextAttack();
        }
        private void OnTriggerEnter2D(Collider2D other) {
            HandleMoveOffObstacle(other.gameObject);
        }

        /// <summary>
        /// While charging, every stay callback with the player stuns and damages the player and
        /// snaps it one rotated up vector ahead of the boss. Parenting the player to the boss makes
        /// the dash tween carry it until HandleRemovePlayer runs.
        /// </summary>
        private void OnTriggerStay2D(Collider2D other) {
            HandleMoveOffObstacle(other.gameObject);
            
            if (_isCharging && other.CompareTag(Globals.PlayerTag)) {
                PlayerStatusController playerStatusController = other.GetComponent<PlayerStatusController>();
                playerStatusController.SetStun(true);
                playerStatusController.ReceiveDamage(dashDamage * (1 + ItemDataManager.Instance.GetCorruptionDetail(CorruptionTypeEnum.BossDamage).GetCurrentCorruptionValue() / 100));
                other.transform.position = transform.position + _currentRotation * transform.up;
                other.transform.SetParent(transform);
            }
        }
        
        /// <summary>
        /// Solid collisions also feed push-out, so the boss is worked loose whether the obstacle
        /// uses a trigger or a collider.
        /// </summary>
        private void OnCollisionStay2D(Collision2D other) {
            HandleMoveOffObstacle(other.gameObject);
        }

        /// <summary>
        /// Only obstacle and border tags count, and only while push-out is on. Example: ten
        /// callbacks against a wall move the boss 0.25 units back toward where the dash started.
        /// </summary>
        private void HandleMoveOffObstacle(GameObject otherGameObject) {
            if (!_isEnableFixPosition) {
                return;
            }
            
            if (otherGameObject.tag != Globals.ObstacleTag && otherGameObject.tag != Globals.BorderTag) {
                return;
            }

            Vector2 moveDirection = ((Vector2)_startRunningPosition - (Vector2)transform.position).normalized;

            gameObject.transform.position = (Vector2)transform.position + moveDirection * _moveDistance;
        }

        /// <summary>
        /// Acts only while the player is still parented to the boss, so calling it again after
        /// release does nothing. It moves the player back under the entity holder, clears the stun
        /// and bounces the player away from the boss by bounceDistance.
        /// </summary>
        private void HandleRemovePlayer() {
            GameObject player = ConstantData.player;

            if (player != null && player.transform.parent == transform) {
                player.transform.parent = ConstantData.entityHolder;
                player.GetComponent<PlayerStatusController>().SetStun(false);
                PlayerMoveBehavior playerMoveBehavior = player.GetComponent<PlayerMoveBehavior>();
                if (playerMoveBehavior != null) {
                    playerMoveBehavior.HandleBounce(transform.position, bounceDistance);
                }
            }
        }

        /// <summary>
        /// Releases a carried player before stopping the coroutine and tween, then resets every
        /// flag and turns the agent, flipping and contact melee back on. It does not advance the
        /// pattern; only OnFinishAttack does that.
        /// </summary>
        public void StopExecute() {
            HandleRemovePlayer();
            
            if (_attackingSequence != null) {
                StopCoroutine(_attackingSequence);
                _attackingSequence = null;
            }
            LeanTweenHelper.CheckAndCancelLeanTween(_attackingLeanTweenId);
            
            if (_currentIndicator != null) {
                ClearIndicator();
            }
            _isAttacking = false;
            _isCharging = false;
            _isEnableFixPosition = false;
            _navMeshAgent.enabled = true;
            _animationController.SetEnableFlip(true);
            _attackController.SetNotAttack(false);
        }

        public bool GetIsAttacking() {
            return _isAttacking;
        }
        
        /// <summary>
        /// Uses the same corruption scaling as the dash and applies the damage to the player object
        /// from ConstantData.
        /// </summary>
        public void OnHitTarget(GameObject targetGameObject, GameObject currentBullet, int damageIndex = 0) {
            ConstantData.player.GetComponent<IActor>().ReceiveDamage(slashDamage * (1 + ItemDataManager.Instance.GetCorruptionDetail(CorruptionTypeEnum.BossDamage).GetCurrentCorruptionValue() / 100));
        }

        public void OnTargetLeave(GameObject targetGameObject, GameObject currentBullet) {
        }

        /// <summary>
        /// StopExecute needs the references from Setup, so it is skipped if Setup never ran; the
        /// indicator is still released in that case.
        /// </summary>
        private void OnDisable() {
            if (_attackController != null) {
                StopExecute();
            }
            
            if (_currentIndicator != null) {
                _currentIndicator.Release();
                _currentIndicator = null;
            }
        }
    }
}
